using Welririx.Resources;

namespace Welririx.Core.AccessControl
{
	/// <summary>A user whose employee record is known.</summary>
	public interface IAccessUserBase
	{
		IEmployee Employee { get; }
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
			// A new pager pages by default.
			AutoPage = true;
		}

		public DataTablePager(System.Data.DataTable rows) : this()
		{
			// Merge copies the given table's columns and rows into this one.
			Merge(rows);
		}

		/// <summary>
		/// Only DisableAutoPage changes this, and nothing turns paging back on.
		/// </summary>
		internal bool AutoPage { get; private set; }

		public void DisableAutoPage()
		{
			AutoPage = false;
		}
	}
}
