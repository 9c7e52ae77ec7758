using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The transaction viewer opened from the link of the saved transaction (PostAddTransaction), one AppletHost per request.</summary>
	public class ViewerTests : MenuTests
	{
		/// <summary>Saves a transaction of the type from the menu with these fields and opens its viewer from the finish page's link; returns the viewer's id.</summary>
		string OpenViewer(string type, string saveRule, Dictionary<string, object> posted)
		{
			string transaction = Open(type);
			Assert.True(Request().Run(transaction, saveRule, posted, "btnSave").Result.IsSuccess);
			ViewResult viewer = Request().Run(transaction, "OpenInfoviewer", new Dictionary<string, object>(), "lblFinishNumber");
			Assert.Equal("~/Inventory/Transactions/CommonViewer.aspx", viewer.View.Url);
			return viewer.AppletId;
		}

		/// <summary>An issue of 3 P-100 from MAIN/A1 to work order 5.</summary>
		string OpenIssueViewer()
		{
			return OpenViewer("ISS", "PreSaveIssue", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", "3" }, { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" },
				{ "ebServiceNumber", "" }, { "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebDate", "" } });
		}

		[Fact]
		public void IssueViewerShowsTheIssueInItsHeaderAndTabs()
		{
			ViewResult shown = Request().Show(OpenIssueViewer());
			Assert.True(shown.Result.IsSuccess, shown.Result.Description);
			Assert.Equal("P-100 3 5 2.5", string.Join(" ", new[] { "ebPartNumber", "ebQuantity", "ebWorkOrderNumber", "ebTotalCost" }.Select(id => shown.Controls[id].ToString())));
			Assert.Equal("ISS", shown.Commands.OfType<CmdSetActionButtonCommandsVisibility>().Single(c => c.CommandVisible).CommandId);
		}

		[Fact]
		public void UpdateKeepsTheCommentsAndThePartLinkShowsThePart()
		{
			string viewer = OpenIssueViewer();
			Request().Show(viewer);
			ViewResult updated = Request().Run(viewer, "UpdateTransaction", new Dictionary<string, object> { { "HTMLComments", "Left at the gate" } }, "btnUpdate");
			Assert.True(updated.Result.IsSuccess, updated.Result.Description);
			Assert.Equal("Left at the gate", Scalar("SELECT COMMENTS FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));

			ViewResult part = Request().Run(viewer, "OnPartInfoViewer", new Dictionary<string, object>(), "lblPartNumber");
			Assert.Equal("~/Inventory/PartCatalogApplet/CatalogInfoViewerApplet.aspx", part.View.Url);
			Assert.Equal("P-100", Request().Show(part.AppletId).Controls["ebPartNumber"]);
		}

		[Fact]
		public void ReceiptViewerShowsTheVendorOnItsVendorTab()
		{
			TestDatabase.Sql("INSERT INTO VENDOR (VNDKEY, VNDCODE) VALUES (2, 'ACME');");
			string viewer = OpenViewer("REC", "PreSaveReceipt", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", "4" }, { "ebUnitCost", "4.00" }, { "ebVendor", "ACME" }, { "ebVendorCatalog", "" },
				{ "ebPurchaseOrder", "" }, { "ebPOLineItem", "" }, { "ebPODelivery", "" }, { "ebPackingSlipNumber", "PS-9" }, { "ebDate", "" } });
			ViewResult shown = Request().Show(viewer);
			Assert.True(shown.Result.IsSuccess, shown.Result.Description);
			Assert.Equal("ACME PS-9 4", string.Join(" ", new[] { "ebVendor", "ebPackingSlipNumber", "ebPartsReceived" }.Select(id => shown.Controls[id].ToString())));
		}
	}
}
