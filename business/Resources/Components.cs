/*
 * Maps the employee, budget number, vendor, manufacturer and manufacturer catalog tables to
 * components. Each is keyed by the column that its Table attribute names, with Get, Set and Nav
 * reading and writing the columns.
 */
using Welririx.Core.Business;
using Welririx.Inventory;

namespace Welririx.Resources
{
	/// <summary>An employee; EmployeeID is the key.</summary>
	[Table("EMPLOYEE", "EMPKEY")]
	public class Employee : Component, IEmployee
	{
		/// <summary>
		/// EmployeeID is the EMPKEY key column itself, not a separate code.
		/// </summary>
		[Column("EMPKEY")] public int EmployeeID { get { return Get<int>(); } set { Set(value); } }
	}

	[Table("BUDGET", "BGTKEY")]
	public class BudgetNumber : Component, IBudgetNumber
	{
		[Column("BGTKEY")] public int BudgetNumberKey { get { return Get<int>(); } set { Set(value); } }
		/// <summary>
		/// Unlike the key, the code column carries ID = true.
		/// </summary>
		[Column("BGTCODE", ID = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
	}

	[Table("VENDOR", "VNDKEY")]
	public class Vendor : Component, IVendor
	{
		[Column("VNDKEY")] public int VendorKey { get { return Get<int>(); } set { Set(value); } }
		[Column("VNDCODE", ID = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
		/// <summary>
		/// Stored as a short, and IVendor does not expose it, so it can be read only through this
		/// class.
		/// </summary>
		[Column("DELETED")] public short IsDeleted { get { return Get<short>(); } set { Set(value); } }
	}

	[Table("PRTMFR", "MFRKEY")]
	public class Manufacturer : Component, IManufacturer
	{
		[Column("MFRKEY")] public int ManufacturerKey { get { return Get<int>(); } set { Set(value); } }
		[Column("MFRCODE", ID = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
	}

	/// <summary>A manufacturer's part number for a catalog part.</summary>
	[Table("PRTMFRCAT", "MFRCATKEY")]
	public class ManufacturerCatalog : Component, IManufacturerCatalog
	{
		[Column("MFRCATKEY")] public int ManufacturerCatalogKey { get { return Get<int>(); } set { Set(value); } }
		/// <summary>
		/// Two columns carry ID = true: the manufacturer link here and the part number below.
		/// </summary>
		[Column("MFRKEY", ID = true)] public IManufacturer Manufacturer { get { return Nav<IManufacturer>(); } set { Set(value); } }
		/// <summary>
		/// The catalog part that this manufacturer number belongs to.
		/// </summary>
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("MFRPRTNO", ID = true)] public string ManufacturerPartNumber { get { return Get<string>(); } set { Set(value); } }
	}
}
