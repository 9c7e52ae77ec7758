using Welririx.Core.Business;

namespace Welririx.Resources
{
	/// <summary>An employee; EmployeeID is the key.</summary>
	[Table("EMPLOYEE", "EMPKEY")]
	public class Employee : Component, IEmployee
	{
		[Column("EMPKEY")] public int EmployeeID { get { return Get<int>(); } set { Set(value); } }
	}

	[Table("BUDGET", "BGTKEY")]
	public class BudgetNumber : Component, IBudgetNumber
	{
		[Column("BGTKEY")] public int BudgetNumberKey { get { return Get<int>(); } set { Set(value); } }
		[Column("BGTCODE", ID = true)] public string Code { get { return Get<string>(); } set { Set(value); } }
	}
}
