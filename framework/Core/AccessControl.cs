using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Core.AccessControl
{
	/// <summary>A user whose employee record is known.</summary>
	public interface IAccessUserBase
	{
		IEmployee Employee { get; }
	}

	/// <summary>The logged-in user: employee from appSetting "EmployeeKey", privileges from appSetting "UserPrivileges"
	/// (';'-separated privilege ids or aspect paths "Inventory Control/Stock Area[/area]"; "*" grants all).</summary>
	public class User : IAccessUserBase
	{
		IEmployee m_Employee;

		public DataProvider GetProvider()
		{
			return DataProvider.Current;
		}

		public IEmployee Employee
		{
			get
			{
				if (m_Employee == null)
				{
					IComponent employee = (IComponent)ServerApplication.NewComponent("Welririx.Resources.Employee", null, this);
					employee.PrimaryKey = Converter.CastToInt(ConfigurationManager.AppSettings["EmployeeKey"]);
					employee.LoadByKey();
					m_Employee = (IEmployee)employee;
				}
				return m_Employee;
			}
		}

		public bool HasAccess(int privilegeId)
		{
			return Privileges().Any(p => p == "*" || p == privilegeId.ToString());
		}

		/// <summary>True when a granted aspect path equals the given path or is one of its leading parts.</summary>
		public bool HasAccess(List<string> aspects)
		{
			List<string> privileges = Privileges();
			for (int i = aspects.Count; i > 0; i--)
			{
				string path = string.Join("/", aspects.Take(i));
				if (privileges.Any(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase))) return true;
			}
			return privileges.Contains("*");
		}

		static List<string> Privileges()
		{
			string setting = ConfigurationManager.AppSettings["UserPrivileges"] ?? string.Empty;
			return setting.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
		}
	}
}

namespace Welririx.Core.Data.Paging
{
	/// <summary>A data source that pages its rows.</summary>
	public interface IPager
	{
		void DisableAutoPage();
	}

	/// <summary>One page of search results; AutoPage false shows all rows.</summary>
	public class DataTablePager : System.Data.DataTable, IPager
	{
		public DataTablePager()
		{
			AutoPage = true;
		}

		public DataTablePager(System.Data.DataTable rows) : this()
		{
			Merge(rows);
		}

		internal bool AutoPage { get; private set; }

		public void DisableAutoPage()
		{
			AutoPage = false;
		}
	}
}
