using System;
using System.Collections;
using System.Data;
using System.Linq.Expressions;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Inventory
{
	/// <summary>A catalog part (PRTCAT).</summary>
	public interface IPartCatalog : IComponent
	{
		IUnitOfMeasure StockUnitOfMeasure { get; }
		IKitPartCollection KitParts { get; }
		int PartKey { get; set; }
		string PartNumber { get; set; }
		string Description { get; }
		bool IsSerialized { get; }
		bool IsTrackedByLotNumber { get; }
		double QuantityPerStockUnitOfMeasure { get; }
		short IsDeleted { get; set; }
		Result Load();
		/// <summary>
		/// The generic form for other predicate types. The implementing classes forward the typed
		/// overload below to it.
		/// </summary>
		Result Load<T>(Expression<Func<T, bool>> predicate);
		Result Load(Expression<Func<IPartCatalog, bool>> predicate);
	}

	/// <summary>A stock area (PRTAREA).</summary>
	public interface IStockArea : IComponent
	{
		int StockAreaKey { get; set; }
		/// <summary>
		/// StockArea implements this explicitly, because the class has the same name.
		/// </summary>
		string StockArea { get; set; }
		bool LocationsRequired { get; }
		short IsDeleted { get; set; }
		Result Load();
		Result Load<T>(Expression<Func<T, bool>> predicate);
		Result Load(Expression<Func<IStockArea, bool>> predicate);
	}

	/// <summary>A location in a stock area (PRTLOC).</summary>
	public interface IStockLocation : IComponent
	{
		int StockLocationKey { get; set; }
		string LocationName { get; set; }
		IStockArea StockArea { get; set; }
		short IsDeleted { get; set; }
		Result Load();
		Result Load<T>(Expression<Func<T, bool>> predicate);
		Result Load(Expression<Func<IStockLocation, bool>> predicate);
	}

	/// <summary>Stock locations matching where terms.</summary>
	public interface IStockLocationCollection : IComponentCollection, IEnumerable
	{
		Result Load(DBOperativeCollection wheres);
	}

	/// <summary>The stock of a part in a location of a stock area (PRTSTK).</summary>
	public interface IStockInformation : IComponent
	{
		IUnitOfMeasure IssueUnitOfMeasure { get; }
		int StockInformationKey { get; set; }
		IPartCatalog Part { get; set; }
		IStockArea StockArea { get; set; }
		IStockLocation StockLocation { get; set; }
		double QuantityOnHand { get; }
		double QuantityReserved { get; }
		/// <summary>
		/// On hand minus reserved. It is computed, not a column.
		/// </summary>
		double QuantityAvailable { get; }
		double QuantityPerUOI { get; }
		decimal AverageCost { get; }
		short IsDeleted { get; set; }
		Result Load();
		Result Load(DBOperativeCollection wheres);
		Result Load<T>(Expression<Func<T, bool>> predicate);
		Result Load(Expression<Func<IStockInformation, bool>> predicate);
	}

	/// <summary>Stock buckets matching where terms, and the stock tables of a part in an area.</summary>
	public interface IStockInformationCollection : IComponentCollection, IEnumerable
	{
		Result Clear();
		Result Load(DBOperativeCollection wheres);
		DataTable GetStockInformation(int partKey, int stockAreaKey);
		/// <summary>
		/// Returns an empty table when the part has no primary bucket in the area.
		/// </summary>
		DataTable GetPrimaryLocation(int partKey, int stockAreaKey, double quantity);
	}

	/// <summary>A lot / serial number of a part (PRTLOT).</summary>
	public interface IPartLotInfo : IComponent
	{
		string SerialNumber { get; set; }
		/// <summary>
		/// Get-only here. ValidateSerialNumber reads Part.PartKey, so it has to be set through the
		/// class.
		/// </summary>
		IPartCatalog Part { get; }
		Result ValidateSerialNumber();
	}

	/// <summary>Lot / serial rows of transactions (PRTLTTN).</summary>
	public interface ILotTransactionCollection : IComponentCollection, IEnumerable
	{
		Result Load(DBOperativeCollection wheres);
	}
}
