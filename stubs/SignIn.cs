// Stand-in for the product's sign-in service (not rebuilt here): the logged-in user is the employee whose key
// the appSetting "EmployeeKey" gives, holding the privileges the appSetting "UserPrivileges" lists.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Core.AccessControl
{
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
