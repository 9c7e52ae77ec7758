/*
 * Checks the transaction viewer reached through the finish page's number link after a save.
 * OpenViewer saves a transaction of a given type and follows that link. OpenIssueViewer does the
 * same for an issue that becomes transaction 2. The tests then show the viewer, post its rules or
 * call it directly, and compare its boxes, grids and action-button commands with rows read through
 * SQL. The cases include moving to a missing transaction, saving comments, the part and kit-part
 * links, the report buttons after a round trip, and boxes computed from the part's units of issue.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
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
			// The save must succeed before the finish page's link is followed.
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
			// Of the action-button commands, exactly one is made visible: the one for the issue
			// type.
			Assert.Equal("ISS", shown.Commands.OfType<CmdSetActionButtonCommandsVisibility>().Single(c => c.CommandVisible).CommandId);
		}

		/// <summary>Next to a transaction that is not there (gone since): refused, the issue stays shown.</summary>
		[Fact]
		public void NextToAMissingTransactionIsRefused()
		{
			string viewer = OpenIssueViewer();
			AppletHost host = Request();
			host.Show(viewer);
			// The applet is loaded on the host that just showed it, and its method is called
			// directly for transaction 9, which does not exist.
			Result next = ((TransactionInfoViewerApplet)host.Load(viewer)).InfoNextButtonClicked("9", false);
			Assert.False(next.IsSuccess);
			// A new request still shows the issue, so the refused move changed nothing.
			Assert.Equal("P-100", Request().Show(viewer).Controls["ebPartNumber"]);
		}

		[Fact]
		public void UpdateKeepsTheCommentsAndThePartLinkShowsThePart()
		{
			string viewer = OpenIssueViewer();
			Request().Show(viewer);
			// The comments box is posted as HTMLComments and saved to the issue's COMMENTS column.
			ViewResult updated = Request().Run(viewer, "UpdateTransaction", new Dictionary<string, object> { { "HTMLComments", "Left at the gate" } }, "btnUpdate");
			Assert.True(updated.Result.IsSuccess, updated.Result.Description);
			Assert.Equal("Left at the gate", Scalar("SELECT COMMENTS FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));

			// The part number link opens the catalog viewer on the same part.
			ViewResult part = Request().Run(viewer, "OnPartInfoViewer", new Dictionary<string, object>(), "lblPartNumber");
			Assert.Equal("~/Inventory/PartCatalogApplet/CatalogInfoViewerApplet.aspx", part.View.Url);
			Assert.Equal("P-100", Request().Show(part.AppletId).Controls["ebPartNumber"]);
		}

		[Fact]
		public void ReceiptViewerShowsTheVendorOnItsVendorTab()
		{
			// Vendor key 2 is added so the receipt can name it by code.
			TestDatabase.Sql("INSERT INTO VENDOR (VNDKEY, VNDCODE) VALUES (2, 'ACME');");
			string viewer = OpenViewer("REC", "PreSaveReceipt", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", "4" }, { "ebUnitCost", "4.00" }, { "ebVendor", "ACME" }, { "ebVendorCatalog", "" },
				{ "ebPurchaseOrder", "" }, { "ebPOLineItem", "" }, { "ebPODelivery", "" }, { "ebPackingSlipNumber", "PS-9" }, { "ebDate", "" } });
			ViewResult shown = Request().Show(viewer);
			Assert.True(shown.Result.IsSuccess, shown.Result.Description);
			// The vendor tab shows the vendor code, the packing slip and the 4 parts received.
			Assert.Equal("ACME PS-9 4", string.Join(" ", new[] { "ebVendor", "ebPackingSlipNumber", "ebPartsReceived" }.Select(id => shown.Controls[id].ToString())));
		}

		/// <summary>Kit K-1 of 1 x P-100 and 1 x P-200 (equal quantities) assembled or disassembled: each row of its viewer's parts opens the popup of its own part's lot rows.</summary>
		[Theory]
		[InlineData("ASS", "PreSaveAssembleTran")]
		[InlineData("DIS", "PreSaveDisassembleTran")]
		public void EachKitPartRowOpensItsOwnPart(string type, string saveRule)
		{
			// K-1 (part 4) is 1 each of parts 2 and 3, with one kit on hand in bucket 4 at 3.5.
			// Buckets 2 and 3 are marked as primary locations.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (4, 'K-1', 'Kit'); INSERT INTO PRTSUB (KITKEY, PRTKEY, SUBPRTKEY, QTYPERKIT) VALUES (2, 4, 2, 1), (3, 4, 3, 1);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND, AVGCOST) VALUES (4, 4, 2, 2, 1, 3.5); UPDATE PRTSTK SET PRIMARYLOC = 'Y' WHERE STKKEY IN (2, 3);");
			string kit = Open(type);
			Request().Run(kit, "OpenNextPage", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", "K-1" },
				{ "ebQuantity", "1" }, { "ebDate", "" }, { "ebEmployee", "" } }, "btnNext");
			Request().Show(kit);
			// button1 saves the second page as an assembly or a disassembly, by the theory's rule.
			Assert.True(Request().Run(kit, saveRule, new Dictionary<string, object>(), "button1").Result.IsSuccess);
			string viewer = Request().Run(kit, "OpenInfoviewer", new Dictionary<string, object>(), "lblFinishNumber").AppletId;
			GridState parts = (GridState)Request().Show(viewer).Controls["gdStockInformation"];
			// The grid has one row per kit part.
			Assert.Equal(2, parts.Data.Count);
			foreach (DataRow row in parts.Data.Table.Rows)
			{
				// Each row is selected in turn by its own key before the popup opens, so each
				// popup belongs to that row alone.
				parts.Post(new[] { GridState.KeyOf(row) }, new Dictionary<object, Dictionary<string, object>>());
				string popup = Request().Run(viewer, "OpenSerialLotPartInfo", new Dictionary<string, object> { { "gdStockInformation", parts } }, "gdStockInformation").AppletId;
				GridState lots = (GridState)Request().Show(popup).Controls["gdSerialLotTrack"];
				// The popup's single lot row must be transaction 2's lot transaction in the row's
				// own bucket, so the check fails if every row opened the same part.
				Assert.Equal(Scalar("SELECT LTTNKEY FROM INVENTORY.PRTLTTN WHERE TRNNO = 2 AND STKKEY = " + row["StkKey"]), System.Convert.ToInt64(lots.Data.Cast<DataRowView>().Single()[0]));
				// The popup is closed before the next row is tried.
				Request().Run(popup, "DefaultCloseRule", new Dictionary<string, object>(), "btnClose");
			}
		}

		/// <summary>Back from the part's viewer (its link, then Close), the Reports box lists the issue's report only, as when first shown.</summary>
		[Fact]
		public void ReportsListTheTypesOwnAfterALinkAndBack()
		{
			string viewer = OpenIssueViewer();
			Request().Show(viewer);
			string part = Request().Run(viewer, "OnPartInfoViewer", new Dictionary<string, object>(), "lblPartNumber").AppletId;
			// The part viewer is closed from its navigation bar, which returns to the transaction
			// viewer.
			Request().Run(part, "DefaultCloseRule", new Dictionary<string, object>(), "NavigationBar1");
			ViewResult back = Request().Show(viewer);
			Assert.Equal("ISS", back.Commands.OfType<CmdSetActionButtonCommandsVisibility>().Where(c => c.CommandVisible).Select(c => c.CommandId).SingleOrDefault());
			// The other 13 report buttons stay hidden after the round trip.
			Assert.Equal(13, back.Commands.OfType<CmdSetActionButtonCommandsVisibility>().Count(c => !c.CommandVisible));
		}

		/// <summary>The boxes the setup pages compute, the part stocked in units of issue of 2 parts: a receipt's and an adjustment's total cost (quantity x unit cost),
		/// an issue's parts issued and a return's parts returned (quantity x parts per unit of issue).</summary>
		[Theory]
		[InlineData("REC", "PreSaveReceipt", "ebQuantity=4;ebUnitCost=2.50;ebVendor=ACME;ebPackingSlipNumber=PS-9", "ebTotalCost", 10.0)]
		[InlineData("ADJ", "PreSaveAdjustment", "ebQtyOnHand=12;ebReason=Count", "ebTotalCostOfAdj", 5.0)]
		[InlineData("ISS", "PreSaveIssue", "ebQuantity=3;ebWorkOrderNumber=5", "ebPartsIssued", 6.0)]
		[InlineData("RFI", "PreSaveReturnFromIssue", "ebIssTransNumber=2;ebQuantity=2", "ebPartsReturned", 4.0)]
		public void BoxesTheSetupComputesShowTheirValues(string type, string saveRule, string fields, string box, double expected)
		{
			// Bucket 2 stocks P-100 in units of issue of 2 parts.
			TestDatabase.Sql("INSERT INTO VENDOR (VNDKEY, VNDCODE) VALUES (2, 'ACME'); UPDATE PRTSTK SET QTYPERUOI = 2 WHERE STKKEY = 2;");
			// A return from issue needs an issue to return from, so an issue is made first as
			// transaction 2, which the return names.
			if (type == "RFI") OpenIssueViewer();
			string transaction = Open(type);
			Dictionary<string, object> posted = new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", "P-100" }, { "ebDate", "" } };
			// Fields come as "name=value;name=value" and are added to the location and part
			// fields.
			foreach (string field in fields.Split(';')) posted[field.Split('=')[0]] = field.Split('=')[1];
			Assert.True(Request().Run(transaction, saveRule, posted, "btnSave").Result.IsSuccess);
			// An adjustment asks for its unit cost after saving. AVG is chosen, with the cost box
			// left blank.
			if (type == "ADJ") Request().Run(transaction, "ContinueWithUnitCost", new Dictionary<string, object> { { "rbUnitCost", "AVG" }, { "ebUnitCost", "" } }, "tbProvideUnitCost");
			string viewer = Request().Run(transaction, "OpenInfoviewer", new Dictionary<string, object>(), "lblFinishNumber").AppletId;
			object shown;
			Request().Show(viewer).Controls.TryGetValue(box, out shown);
			// Worked values: receipt 4 x 2.50 = 10. Adjustment from 10 to 12 on hand adds 2 x 2.5
			// = 5. Issue 3 x 2 = 6. Return 2 x 2 = 4.
			Assert.Equal(expected, Converter.CastToDouble(shown));
		}
	}
}
