using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory;

namespace Welririx.Resources
{
	/// <summary>A vendor.</summary>
	public interface IVendor : IComponent
	{
		int VendorKey { get; set; }
		string Code { get; set; }
		Result Load();
	}

	/// <summary>An employee; the user's employee record.</summary>
	public interface IEmployee : IComponent
	{
		int EmployeeID { get; set; }
	}

	/// <summary>A budget number that transactions and costs are charged from and to.</summary>
	public interface IBudgetNumber : IComponent
	{
		int BudgetNumberKey { get; set; }
		string Code { get; set; }
	}

	/// <summary>A manufacturer.</summary>
	public interface IManufacturer : IComponent
	{
		string Code { get; set; }
		Result Load();
	}

	/// <summary>A manufacturer's part number for a catalog part.</summary>
	public interface IManufacturerCatalog : IComponent
	{
		IPartCatalog Part { get; }
		string ManufacturerPartNumber { get; }
	}
}
