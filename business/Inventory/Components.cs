/*
 * Maps the inventory tables to components through Table and Column attributes: the parts catalog,
 * stock areas, locations, stock buckets (PRTSTK), lots, lot transaction rows, units, priorities,
 * vendor part numbers and kit composition. Properties are read and written through Component's
 * Get, Set and Nav. A kit's component rows are reached through PartCatalog.KitParts. The bucket
 * collection also runs SQL that returns grid tables, and their column names are the ones the kit
 * transactions read from their rows. PartLotInfo checks a serial number against the stock held in
 * every lot with that number.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Inventory
{
	[Table("PRTCAT", "PRTKEY")]
	public class PartCatalog : Component, IPartCatalog
	{
		[Column("PRTKEY")] public int PartKey { get { return Get<int>(); } set { Set(value); } }
		[Column("PRTNO", ID = true)] public string PartNumber { get { return Get<string>(); } set { Set(value); } }
		[Column("PRTDESC")] public string Description { get { return Get<string>(); } set { Set(value); } }
		[Column("SERIALIZED")] public bool IsSerialized { get { return Get<bool>(); } set { Set(value); } }
		[Column("LOTTRACKED")] public bool IsTrackedByLotNumber { get { return Get<bool>(); } set { Set(value); } }
		[Column("QTYPERUOS")] public double QuantityPerStockUnitOfMeasure { get { return Get<double>(); } set { Set(value); } }
		[Column("UOSKEY")] public IUnitOfMeasure StockUnitOfMeasure { get { return Nav<IUnitOfMeasure>(); } set { Set(value); } }
		[Column("DELETED")] public short IsDeleted { get { return Get<short>(); } set { Set(value); } }

		/// <summary>
		/// Each read builds and loads a new collection for this part's key, so every access queries
		/// the component rows again; a caller that loops should keep the result.
		/// </summary>
		public IKitPartCollection KitParts
		{
			get
			{
				KitPartCollection parts = new KitPartCollection { KitPart = PartKey };
				parts.Load();
				return parts;
			}
		}

		/// <summary>
		/// Forwards to the generic Load&lt;T&gt; with T as IPartCatalog. The location, area and
		/// bucket classes below follow the same pattern.
		/// </summary>
		public Result Load(Expression<Func<IPartCatalog, bool>> predicate)
		{
			return Load<IPartCatalog>(predicate);
		}
	}

	[Table("PRTAREA", "STKAREAKEY")]
	public class StockArea : Component, IStockArea
	{
		[Column("STKAREAKEY")] public int StockAreaKey { get { return Get<int>(); } set { Set(value); } }
		/// <summary>
		/// C# does not allow a member named like its enclosing type, so this column is implemented
		/// only explicitly through IStockArea, and its property name is passed to Get and Set by
		/// hand. It can be reached only through an IStockArea reference.
		/// </summary>
		[Column("STKAREA", ID = true)] string IStockArea.StockArea { get { return Get<string>("StockArea"); } set { Set(value, "StockArea"); } }
		[Column("LOCREQ")] public bool LocationsRequired { get { return Get<bool>(); } set { Set(value); } }
		[Column("DELETED")] public short IsDeleted { get { return Get<short>(); } set { Set(value); } }

		public Result Load(Expression<Func<IStockArea, bool>> predicate)
		{
			return Load<IStockArea>(predicate);
		}
	}

	[Table("PRTLOC", "STKLOCKEY")]
	public class StockLocation : Component, IStockLocation
	{
		[Column("STKLOCKEY")] public int StockLocationKey { get { return Get<int>(); } set { Set(value); } }
		[Column("STKLOC", ID = true)] public string LocationName { get { return Get<string>(); } set { Set(value); } }
		[Column("STKAREAKEY", ID = true)] public IStockArea StockArea { get { return Nav<IStockArea>(); } set { Set(value); } }
		[Column("DELETED")] public short IsDeleted { get { return Get<short>(); } set { Set(value); } }

		public Result Load(Expression<Func<IStockLocation, bool>> predicate)
		{
			return Load<IStockLocation>(predicate);
		}
	}

	public class StockLocationCollection : ComponentCollection<StockLocation>, IStockLocationCollection
	{
	}

	[Table("PRTSTK", "STKKEY")]
	public class StockInformation : Component, IStockInformation
	{
		[Column("STKKEY")] public int StockInformationKey { get { return Get<int>(); } set { Set(value); } }
		[Column("PRTKEY", ID = true)] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("STKAREAKEY", ID = true)] public IStockArea StockArea { get { return Nav<IStockArea>(); } set { Set(value); } }
		[Column("STKLOCKEY", ID = true)] public IStockLocation StockLocation { get { return Nav<IStockLocation>(); } set { Set(value); } }
		[Column("QTYONHAND")] public double QuantityOnHand { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYRSV")] public double QuantityReserved { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYPERUOI")] public double QuantityPerUOI { get { return Get<double>(); } set { Set(value); } }
		[Column("UOIKEY")] public IUnitOfMeasure IssueUnitOfMeasure { get { return Nav<IUnitOfMeasure>(); } set { Set(value); } }
		[Column("AVGCOST")] public decimal AverageCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("PRIMARYLOC")] public string PrimaryLocation { get { return Get<string>(); } set { Set(value); } }
		[Column("DELETED")] public short IsDeleted { get { return Get<short>(); } set { Set(value); } }

		/// <summary>
		/// Derived, not stored: on hand minus reserved. For example, 10 on hand with 3 reserved
		/// gives 7. It goes below zero when more is reserved than on hand, and AddDisassemble
		/// checks kits against this value, not against QuantityOnHand.
		/// </summary>
		public double QuantityAvailable
		{
			get { return QuantityOnHand - QuantityReserved; }
		}

		public Result Load(Expression<Func<IStockInformation, bool>> predicate)
		{
			return Load<IStockInformation>(predicate);
		}
	}

	public class StockInformationCollection : ComponentCollection<StockInformation>, IStockInformationCollection
	{
		/// <summary>
		/// An inner join, so a bucket whose STKLOCKEY has no PRTLOC row is left out of both tables.
		/// </summary>
		const string Buckets = " FROM INVENTORY.PRTSTK S JOIN INVENTORY.PRTLOC L ON L.STKLOCKEY = S.STKLOCKEY";
		/// <summary>
		/// The parameter names match those Table adds. Buckets whose DELETED is not 0 are left out.
		/// </summary>
		const string OfPartInArea = " WHERE S.PRTKEY = @PRTKEY AND S.STKAREAKEY = @STKAREAKEY AND S.DELETED = 0";

		/// <summary>The part's buckets in the area, primary location first: StkKey, StockLocation, OnHandQty, AvailableQty, LotNo, SerNo, UnitCost.</summary>
		public DataTable GetStockInformation(int partKey, int stockAreaKey)
		{
			// The left joins can give a bucket one row per lot; grouping by the bucket's columns
			// folds these back into one row, and MAX keeps only the highest lot and serial number,
			// or null when there is none. Sorting PRIMARYLOC descending puts the 'Y' bucket ahead
			// of rows flagged 'N'. StkKey, StockLocation and AvailableQty match the names
			// AddAssemble reads from its rows.
			return Table("SELECT S.STKKEY AS StkKey, L.STKLOC AS StockLocation, S.QTYONHAND AS OnHandQty, S.QTYONHAND - S.QTYRSV AS AvailableQty,"
				+ " MAX(LOT.LOTNO) AS LotNo, MAX(LOT.SERNO) AS SerNo, S.AVGCOST AS UnitCost" + Buckets
				+ " LEFT JOIN INVENTORY.PRTLTSK SL ON SL.STKKEY = S.STKKEY LEFT JOIN INVENTORY.PRTLOT LOT ON LOT.STKLOTKEY = SL.STKLOTKEY" + OfPartInArea
				+ " GROUP BY S.STKKEY, L.STKLOC, S.QTYONHAND, S.QTYRSV, S.AVGCOST, S.PRIMARYLOC ORDER BY S.PRIMARYLOC DESC, L.STKLOC", partKey, stockAreaKey, 0);
		}

		/// <summary>The part's primary location in the area with the quantity: StkKey (the grid's row key), StockLocation, QtySpecified, UnitCost.</summary>
		public DataTable GetPrimaryLocation(int partKey, int stockAreaKey, double quantity)
		{
			// @QTY is selected as a constant column, so the row comes back with the quantity
			// already in QtySpecified: quantity 5 gives QtySpecified 5. StkKey, QtySpecified and
			// UnitCost are the names AddDisassemble reads. No row comes back when no bucket of the
			// part in the area is flagged 'Y'.
			return Table("SELECT S.STKKEY AS StkKey, L.STKLOC AS StockLocation, @QTY AS QtySpecified, S.AVGCOST AS UnitCost" + Buckets + OfPartInArea
				+ " AND S.PRIMARYLOC = 'Y'", partKey, stockAreaKey, quantity);
		}

		static DataTable Table(string sql, int partKey, int stockAreaKey, double quantity)
		{
			DBParameterCollection parameters = new DBParameterCollection();
			parameters.Add(new DBParameter("@PRTKEY", partKey));
			parameters.Add(new DBParameter("@STKAREAKEY", stockAreaKey));
			parameters.Add(new DBParameter("@QTY", quantity));
			DataSet data;
			DataServices.ExecSQL(DataProvider.Current, sql, parameters, out data);
			return data.Tables.Count > 0 ? data.Tables[0] : new DataTable();
		}
	}

	[Table("PRTLOT", "STKLOTKEY")]
	public class PartLotInfo : Component, IPartLotInfo
	{
		[Column("STKLOTKEY")] public int StockLotKey { get { return Get<int>(); } set { Set(value); } }
		[Column("SERNO")] public string SerialNumber { get { return Get<string>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("LOTNO")] public string LotNumber { get { return Get<string>(); } set { Set(value); } }
		[Column("EXPDATE")] public DateTime ExpirationDate { get { return Get<DateTime>(); } set { Set(value); } }

		/// <summary>1254999 when the part already has this serial number in stock; 1254998 when another part has it.</summary>
		public Result ValidateSerialNumber()
		{
			DBParameterCollection parameters = new DBParameterCollection();
			parameters.Add(new DBParameter("@SERNO", SerialNumber));
			DataSet data;
			Result result = DataServices.ExecSQL(DataProvider.Current, "SELECT LOT.PRTKEY, ISNULL(SUM(SL.QTY), 0) AS QTY FROM INVENTORY.PRTLOT LOT"
				+ " LEFT JOIN INVENTORY.PRTLTSK SL ON SL.STKLOTKEY = LOT.STKLOTKEY WHERE LOT.SERNO = @SERNO GROUP BY LOT.STKLOTKEY, LOT.PRTKEY", parameters, out data);
			// A failed query is returned as it is, and a serial number that no lot has passes.
			if (!result.IsSuccess || result.IsNoDataFound)
			{
				return result.IsSuccess ? Result.Success : result;
			}
			// A match on another part is only remembered, so a later row of this part still in
			// stock wins. With Part 7, the rows (part 9, qty 0) then (part 7, qty 2) give 1254999;
			// with (part 7, qty 0) in place of the second row they give 1254998.
			Result other = Result.Success;
			foreach (DataRow row in data.Tables[0].Rows)
			{
				// A row of this part whose lots sum to zero passes: the number was used before,
				// but no bucket holds it now.
				if (Converter.CastToInt(row["PRTKEY"]) != Part.PartKey)
				{
					other = new Result(1254998, ResultSeverity.Error, "Serial number " + SerialNumber + " exists on another part.");
				}
				else if (Converter.CastToDouble(row["QTY"]) > 0)
				{
					return new Result(1254999, ResultSeverity.Error, "Serial number " + SerialNumber + " is active.");
				}
			}
			return other;
		}
	}

	/// <summary>
	/// TrackLots inserts these rows, one for each serial number or lot moved in a transaction and
	/// bucket. QTY carries its sign: assembly and disassembly pass -1 for what leaves a bucket and
	/// +1 for what comes in, and TrackLots writes no row for transaction numbers of 1 or below.
	/// </summary>
	[Table("PRTLTTN", "LTTNKEY")]
	public class LotTransaction : Component
	{
		[Column("LTTNKEY")] public int LotTransactionKey { get { return Get<int>(); } set { Set(value); } }
		[Column("STKKEY")] public IStockInformation StockInformation { get { return Nav<IStockInformation>(); } set { Set(value); } }
		[Column("TRNNO")] public int TransactionNumber { get { return Get<int>(); } set { Set(value); } }
		[Column("STKLOTKEY")] public IPartLotInfo Lot { get { return Nav<IPartLotInfo>(); } set { Set(value); } }
		[Column("QTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
	}

	public class LotTransactionCollection : ComponentCollection<LotTransaction>, ILotTransactionCollection
	{
	}

	/// <summary>
	/// A code table row keyed by its number, with the code as its ID column, as in Priority below.
	/// </summary>
	[Table("PRTUOM", "UOMKEY")]
	public class UnitOfMeasure : Component, IUnitOfMeasure
	{
		[Column("UOMKEY")] public int UnitOfMeasureKey { get { return Get<int>(); } set { Set(value); } }
		[Column("UOMCODE", ID = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
	}

	[Table("PRTPRI", "PRIKEY")]
	public class Priority : Component, IPriority
	{
		[Column("PRIKEY")] public int PriorityKey { get { return Get<int>(); } set { Set(value); } }
		[Column("PRICODE", ID = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
	}

	/// <summary>A vendor's part number for a catalog part: the unit it is bought in and the parts (stock units) in one.</summary>
	[Table("PRTVNDCAT", "VNDCATKEY")]
	public class VendorCatalog : Component, IVendorCatalog
	{
		[Column("VNDCATKEY")] public int VendorCatalogKey { get { return Get<int>(); } set { Set(value); } }
		[Column("VNDKEY", ID = true)] public IVendor Vendor { get { return Nav<IVendor>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("VNDPRTNO", ID = true)] public string VendorPartNumber { get { return Get<string>(); } set { Set(value); } }
		[Column("UOPKEY")] public IUnitOfMeasure PurchaseUnitOfMeasure { get { return Nav<IUnitOfMeasure>(); } set { Set(value); } }
		/// <summary>
		/// Stock units in one purchase unit, for example 12 when a box bought holds 12 parts.
		/// </summary>
		[Column("QTYPERUOP")] public double QuantityPerUnitOfPurchase { get { return Get<double>(); } set { Set(value); } }
		[Column("DELETED")] public short IsDeleted { get { return Get<short>(); } set { Set(value); } }
	}

	/// <summary>A component part (Kit) of a kit part (KitPart), and how many of it one kit takes.</summary>
	[Table("PRTSUB", "KITKEY")]
	public class KitPartItem : Component, IKitPart
	{
		[Column("KITKEY")] public int KitPartItemKey { get { return Get<int>(); } set { Set(value); } }
		/// <summary>
		/// PRTKEY is the assembled part. SUBPRTKEY, which this class calls Kit, is the component
		/// that AddAssemble and AddDisassemble read through Kit.PartNumber and Kit.PartKey.
		/// </summary>
		[Column("PRTKEY")] public IPartCatalog KitPart { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("SUBPRTKEY")] public IPartCatalog Kit { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		/// <summary>
		/// The components a transaction needs are its Quantity times this, so 4 kits at 2.5 each
		/// need 10. The quantities chosen must equal that product exactly, since they are compared
		/// as doubles.
		/// </summary>
		[Column("QTYPERKIT")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
	}

	public class KitPartCollection : ComponentCollection<KitPartItem>, IKitPartCollection
	{
		/// <summary>
		/// PartCatalog.KitParts sets this to the assembled part's key before it calls Load.
		/// </summary>
		public int KitPart { get; set; }
	}
}
