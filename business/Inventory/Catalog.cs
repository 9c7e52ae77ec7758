using System.Collections;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.Inventory
{
	/// <summary>One component part of a kit part.</summary>
	public interface IKitPart : IComponent
	{
		IPartCatalog Kit { get; }
		double Quantity { get; }
	}

	/// <summary>The component parts of a kit part.</summary>
	public interface IKitPartCollection : IComponentCollection, IEnumerable
	{
	}

	/// <summary>A vendor's part number for a catalog part.</summary>
	public interface IVendorCatalog : IComponent
	{
		int VendorCatalogKey { get; set; }
		string VendorPartNumber { get; set; }
		short IsDeleted { get; set; }
		IVendor Vendor { get; }
		IUnitOfMeasure PurchaseUnitOfMeasure { get; }
		double QuantityPerUnitOfPurchase { get; set; }
	}

	/// <summary>A unit of measure (code table).</summary>
	public interface IUnitOfMeasure : IComponent
	{
		string Code { get; set; }
	}

	/// <summary>A reservation priority (code table).</summary>
	public interface IPriority : IComponent
	{
		string Code { get; set; }
	}
}
