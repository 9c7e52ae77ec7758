using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CRM
{
	/// <summary>Viewer of a service request by its number (web/CRM/SRInfoViewerChildApplet.aspx).</summary>
	public class SRInfoViewerChildApplet : InfoViewerApplet
	{
		public override Result InitView(object key)
		{
			CompList.Add(NewComponent("Welririx.CRM.ServiceRequest"), "ServiceRequest");
			return InitInfoViewer(key, "ServiceRequest") + OpenWindow(PageUrl, 600, 300);
		}
	}
}
