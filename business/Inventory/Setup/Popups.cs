/*
 * Three search lookups share one pattern: InitView sets the title, saves any starting search value
 * in page state and names the control to load, and InitialLoad, run after that, copies the saved
 * value into its search box and searches at once. Location lookup has no starting value.
 */
using Welririx.Core;
using Welririx.Search;

namespace Welririx.Inventory.Setup
{
	/// <summary>Stock area lookup (web/Inventory/Setup/StockAreaPopup.ascx); closes with the chosen stock area first.</summary>
	public class StockAreaPopupApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(true, string.Empty);
		}

		public Result InitView(string stockArea)
		{
			return InitView(true, stockArea);
		}

		/// <summary>
		/// Declared with new, so it hides SearchApplet's member of the same signature; calls made
		/// through a SearchApplet reference reach the base version, not this one.
		/// </summary>
		public new Result InitView(bool isPopup, string stockArea)
		{
			DefaultTitle = "Stock Areas";
			SaveStateValue("StockArea", stockArea);
			return InitView(isPopup, false, PagePath + "/StockAreaPopup.ascx");
		}

		protected override Result InitialLoad()
		{
			// Results are added rather than checked, so the search still runs when setting the box
			// fails, and the failure is returned with its outcome.
			Result result = SetControlValue("SearchEdit_ebStockArea", GetStateValue("StockArea"));
			return result + PerformSearch() + base.InitialLoad();
		}
	}

	/// <summary>Part catalog lookup (web/Inventory/Setup/PartPopup.ascx); closes with the chosen part number first.</summary>
	public class PartPopupApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(string.Empty);
		}

		public Result InitView(string partNumber)
		{
			DefaultTitle = "Parts";
			SaveStateValue("PartNumber", partNumber);
			return InitView(true, false, PagePath + "/PartPopup.ascx");
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebPartNumber", GetStateValue("PartNumber"));
			return result + PerformSearch() + base.InitialLoad();
		}
	}

	/// <summary>Stock location lookup (web/Inventory/Setup/LocationPopup.ascx); closes with the chosen location name first.</summary>
	public class LocationPopupApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(true);
		}

		public Result InitView(bool isPopup)
		{
			DefaultTitle = "Stock Locations";
			return InitView(isPopup, false, PagePath + "/LocationPopup.ascx");
		}

		protected override Result InitialLoad()
		{
			// Nothing is put into the search box first, so the search runs on the view's starting
			// values.
			return PerformSearch() + base.InitialLoad();
		}
	}
}
