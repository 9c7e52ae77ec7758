/*
 * Vendor and manufacturer search popups that work the same way. InitView saves the starting text
 * in view state and opens the control. InitialLoad later copies that text into the search box and
 * runs the search before the base load.
 */
using Welririx.Core;
using Welririx.Search;

namespace Welririx.Resources
{
	/// <summary>Vendor lookup (web/Resources/VendorPopup.ascx); closes with the chosen vendor code first.</summary>
	public class VendorPopupApplet : SearchApplet
	{
		public override Result InitView()
		{
			// With empty text the popup opens on a search with a blank box.
			return InitView(string.Empty);
		}

		public Result InitView(string vendor)
		{
			DefaultTitle = "Vendors";
			// Must be saved before the control opens, because InitialLoad reads it back from
			// state.
			SaveStateValue("Vendor", vendor);
			return InitView(true, false, PagePath + "/VendorPopup.ascx");
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebVendor", GetStateValue("Vendor"));
			// The three Results are combined, so a failure in setting the control, searching or
			// the base load all reach the caller.
			return result + PerformSearch() + base.InitialLoad();
		}
	}

	/// <summary>Manufacturer lookup (web/Resources/ManufacturerPopup.ascx); closes with the chosen manufacturer code first.</summary>
	public class ManufacturerPopupApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(string.Empty);
		}

		public Result InitView(string manufacturer)
		{
			DefaultTitle = "Manufacturers";
			SaveStateValue("Manufacturer", manufacturer);
			return InitView(true, false, PagePath + "/ManufacturerPopup.ascx");
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebManufacturer", GetStateValue("Manufacturer"));
			// Same order as the vendor popup: fill the box, search, then run the base load.
			return result + PerformSearch() + base.InitialLoad();
		}
	}
}
