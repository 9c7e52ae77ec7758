using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.WorkManagement
{
	/// <summary>Viewer of a work order by its number (web/WorkManagement/WorkOrderViewerApplet.aspx).</summary>
	public class WorkOrderViewerApplet : InfoViewerApplet
	{
		public override Result InitView(object key)
		{
			CompList.Add(NewComponent("Welririx.WorkManagement.WorkOrder"), "WorkOrder");
			return InitInfoViewer(key, "WorkOrder") + OpenWindow(PageUrl, 600, 300);
		}
	}

	/// <summary>Viewer of a group project by its key (web/WorkManagement/GroupProjectViewerApplet.aspx).</summary>
	public class GroupProjectViewerApplet : InfoViewerApplet
	{
		public override Result InitView(object key)
		{
			CompList.Add(NewComponent("Welririx.WorkManagement.GroupProject"), "GroupProject");
			return InitInfoViewer(key, "GroupProject") + OpenWindow(PageUrl, 600, 300);
		}
	}
}
