/*
 * Purchase order lookup popup: InitView stores an optional purchase order number, and InitialLoad
 * copies it into the search field and runs the search at once.
 */
using Welririx.Core;
using Welririx.Search;

namespace Welririx.Inventory.MaterialsManagement
{
	/// <summary>Purchase order lookup (web/Inventory/MaterialsManagement/PurchaseOrderPopup.ascx); closes with its grid, keyed by the purchase order.</summary>
	public class PurchaseOrderPopupApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(0);
		}

		public Result InitView(int purchaseOrder)
		{
			DefaultTitle = "Purchase Orders";
			// Numbers of 1 or less, including the 0 the parameterless InitView passes, store an
			// empty value, so the search field starts with no number.
			SaveStateValue("PurchaseOrder", purchaseOrder > 1 ? purchaseOrder.ToString() : string.Empty);
			return InitView(true, true, PagePath + "/PurchaseOrderPopup.ascx");
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebPurchaseOrder", GetStateValue("PurchaseOrder"));
			return result + PerformSearch() + base.InitialLoad();
		}
	}
}
