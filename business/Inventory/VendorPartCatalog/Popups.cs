/*
 * Vendor part catalog search popup. The vendor key and starting part number pass through view
 * state from InitView to InitialLoad, which fills the search box and searches at once. The vendor
 * key then limits every search to that vendor's catalog.
 */
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;

namespace Welririx.Inventory.VendorPartCatalog
{
	/// <summary>Vendor part catalog lookup (web/Inventory/VendorPartCatalog/VendorLookupPopup.ascx) of one vendor when given;
	/// closes with the chosen entry's key (VendorCatalogKey) first.</summary>
	public class VendorLookupPopupApplet : SearchApplet
	{
		public override Result InitView()
		{
			// A vendor key of 1 falls below the filter threshold, so the search covers all
			// vendors.
			return InitView(1, string.Empty);
		}

		public Result InitView(int vendorKey, string vendorPartNumber)
		{
			DefaultTitle = "Vendor Catalog";
			SaveStateValue("VendorKey", vendorKey);
			SaveStateValue("VendorPartNumber", vendorPartNumber);
			return InitView(true, false, PagePath + "/VendorLookupPopup.ascx");
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebVendorPartNumber", GetStateValue("VendorPartNumber"));
			return result + PerformSearch() + base.InitialLoad();
		}

		protected override Result AddWhereCriteria(SqlBuilder builder, ref ArrayList componentCollection)
		{
			int vendorKey = GetStateValue<int>("VendorKey");
			// Only keys above 1 add the vendor filter, so 0 and 1 both mean any vendor.
			if (vendorKey > 1)
			{
				// Compares the VendorCatalog.Vendor link with the stored vendor key.
				builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("Inventory", "VendorCatalog.Vendor", ComparisonOperator.Equal, vendorKey));
			}
			return base.AddWhereCriteria(builder, ref componentCollection);
		}
	}
}
