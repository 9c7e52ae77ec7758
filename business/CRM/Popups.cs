using Welririx.Core;
using Welririx.Search;

namespace Welririx.CRM
{
	/// <summary>Service request lookup (web/CRM/SRLookup.ascx); closes with the grid, keyed by the chosen service request number.</summary>
	public class SRLookupApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(true, false, 0, false);
		}

		/// <summary>The callers pass false as the last argument; nothing here depends on it.</summary>
		public Result InitView(bool isPopup, bool multiSelect, int serviceRequestNumber, bool unused)
		{
			DefaultTitle = "Service Requests";
			SaveStateValue("ServiceRequestNumber", serviceRequestNumber > 0 ? serviceRequestNumber.ToString() : string.Empty);
			SaveStateValue("wx:ReturnGrid", true);
			return InitView(isPopup, multiSelect, PagePath + "/SRLookup.ascx");
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebServiceNumber", GetStateValue("ServiceRequestNumber"));
			return result + PerformSearch() + base.InitialLoad();
		}
	}
}
