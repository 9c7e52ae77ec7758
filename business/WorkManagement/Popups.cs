using Welririx.Core;
using Welririx.Core.Data.Paging;
using Welririx.Search;
using Welririx.UI.Web.Controls;

namespace Welririx.WorkManagement
{
	/// <summary>Work order lookup (web/WorkManagement/WorkOrderLookup.ascx); closes with the grid, keyed by the chosen work order number.</summary>
	public class WorkOrderLookupApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(true, false, 0, false);
		}

		/// <summary>The callers pass false as the last argument; nothing here depends on it.</summary>
		public Result InitView(bool isPopup, bool multiSelect, int workOrderNumber, bool unused)
		{
			DefaultTitle = "Work Orders";
			SaveStateValue("WorkOrderNumber", workOrderNumber > 0 ? workOrderNumber.ToString() : string.Empty);
			SaveStateValue("wx:ReturnGrid", true);
			return InitView(isPopup, multiSelect, PagePath + "/WorkOrderLookup.ascx");
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebWorkOrderNumber", GetStateValue("WorkOrderNumber"));
			return result + PerformSearch() + base.InitialLoad();
		}
	}

	/// <summary>The work order lookup of the requisition line popup, whose caller reads the chosen work order from the column WorkOrderKey.</summary>
	public class WorkOrderPopupApplet : WorkOrderLookupApplet
	{
		protected override Result LoadGridData(DataTablePager data, GridState grid)
		{
			data.Columns[0].Caption = "WorkOrderKey";
			return base.LoadGridData(data, grid);
		}
	}

	/// <summary>Group project lookup (web/WorkManagement/GroupProjectLookup.ascx); closes with the grid, keyed by the chosen group project.</summary>
	public class GroupProjectLookupApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(true, false, 0, false);
		}

		/// <summary>The callers pass false as the last argument; nothing here depends on it.</summary>
		public Result InitView(bool isPopup, bool multiSelect, int groupProjectNumber, bool unused)
		{
			DefaultTitle = "Group Projects";
			SaveStateValue("GroupProjectNumber", groupProjectNumber > 0 ? groupProjectNumber.ToString() : string.Empty);
			SaveStateValue("wx:ReturnGrid", true);
			return InitView(isPopup, multiSelect, PagePath + "/GroupProjectLookup.ascx");
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebGroupProjectNumber", GetStateValue("GroupProjectNumber"));
			return result + PerformSearch() + base.InitialLoad();
		}
	}
}
