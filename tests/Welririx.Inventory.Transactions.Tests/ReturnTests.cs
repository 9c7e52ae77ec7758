/*
 * Drives the return pages from the menu applet and checks the stock, transaction, cost and
 * purchase-order rows they change. The constructor runs before each test, so every test starts
 * after issue 2 of 5 parts has left 5 of the 10 on hand. ReturnFromIssue and ReturnToVendor each
 * open a fresh page and post one save. Where a save leads to a prompt page, a second rule runs on
 * the same applet id.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The return jobs from the menu: TransactionsApplet "RFI" (of an issue made on the issue page) and "RTV", over the real web/ views.</summary>
	public class ReturnTests : MenuTests
	{
		/// <summary>Issues 5 of P-100 from MAIN/A1 to work order 5 on the issue page: transaction 2, with its material usage row.</summary>
		public ReturnTests()
		{
			// After this issue the bucket holds 5, and the material usage row counts 5.
			string issue = Open("ISS");
			Assert.True(Request().Run(issue, "PreSaveIssue", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", "5" }, { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" },
				{ "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebDate", "" } }, "btnSave").Result.IsSuccess);
		}

		/// <summary>Opens the return-from-issue page from the menu and saves a return of issue 2 to that location.</summary>
		ViewResult ReturnFromIssue(out string rfi, string location, string quantity)
		{
			rfi = Open("RFI");
			return Request().Run(rfi, "PreSaveReturnFromIssue", new Dictionary<string, object> { { "ebIssTransNumber", "2" }, { "ebStockArea", "MAIN" },
				{ "ebLocationName", location }, { "ebPartNumber", "P-100" }, { "ebQuantity", quantity }, { "ebDate", "" } }, "btnSave");
		}

		/// <summary>Opens the return-to-vendor page from the menu and saves a return of P-100 from MAIN/A1 (against purchase order po, line 1, delivery 1).</summary>
		ViewResult ReturnToVendor(out string rtv, string quantity, string po = "")
		{
			rtv = Open("RTV");
			// Line item and delivery are set to 1 only when a purchase order is given, and are
			// posted empty otherwise.
			string line = po.Length > 0 ? "1" : "";
			return Request().Run(rtv, "PreSaveReturnToVendor", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", quantity }, { "ebRMANumber", "RMA-7" }, { "ebReason", "Damaged" }, { "ebDate", "" },
				{ "ebReopenPO", po }, { "ebPOLineItem", line }, { "ebPODelivery", line } }, "btnSave");
		}

		[Fact]
		public void ReturnFromIssuePutsThePartsBackAndLowersTheMaterialUsage()
		{
			string rfi;
			ViewResult saved = ReturnFromIssue(out rfi, "A1", "2");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// Returning 2 of the 5 issued puts on hand at 5 + 2 = 7 and usage at 5 - 2 = 3.
			Assert.Equal(7.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(2.0, Scalar("SELECT QTYRET FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			// RFI transaction 3 points back at issue 2 and at the stock row it went to.
			Assert.Equal("RFI 2.0 2 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || FROMTRNNO || ' ' || STKKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 3"));
			Assert.Equal(3.0, Scalar("SELECT QTYUSED FROM INVENTORY.MATCOST WHERE TRNNO = 2"));
			AssertShown(rfi, "PostAddTransaction.aspx");
		}

		[Fact]
		public void ReturningMoreThanTheIssueHasLeftPromptsWithWhatIsLeftThenReturnsIt()
		{
			string rfi;
			ReturnFromIssue(out rfi, "A1", "2");
			// After 2 are returned, only 3 remain on the issue, so asking for 4 leads to the
			// QtyMoreForRFI prompt without changing stock.
			ViewResult saved = ReturnFromIssue(out rfi, "A1", "4");
			Assert.Equal("~/Inventory/Transactions/QtyMoreForRFI.aspx", saved.View.Url);
			Assert.Equal(7.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			AssertShown(rfi, "QtyMoreForRFI.aspx");

			// ReturnOriginalIssueQty returns the 3 left: on hand becomes 7 + 3 = 10, and with the
			// whole issue back the usage row is gone.
			ViewResult returned = Request().Run(rfi, "ReturnOriginalIssueQty", new Dictionary<string, object>(), "tbReturnOriginalQty");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", returned.View.Url);
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(3.0, Scalar("SELECT TRNQTY FROM INVENTORY.PRTTRNV WHERE TRNNO = 4"));
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.MATCOST"));
		}

		[Fact]
		public void ReturnToAnotherLocationThanTheIssuesIsRefused()
		{
			// Gives the part a stock row at another location, so the B1 case is refused on the
			// issue's location rather than for a missing row.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (4, 2, 2, 3)");
			string rfi;
			ViewResult saved = ReturnFromIssue(out rfi, "B1", "2");
			Assert.Equal("The stock area, location and part must be those of the issue returned.", saved.Commands.OfType<CmdShowMessageBox>().Single().Message);
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNTYPE = 'RFI'"));
		}

		/// <summary>A release (RFR) of reservation 3 (4 of P-100 at MAIN/A1) of no parts is refused, as the other returns are; nothing changes.</summary>
		[Theory]
		[InlineData("0")]
		[InlineData("-1")]
		public void ReturnFromReserveOfNoPartsIsRefused(string quantity)
		{
			// Reservation 3, holding 4, is the only reservation, matching QTYRSV 4.
			TestDatabase.Sql("INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY, QTYISS, QTYRET, WONO) VALUES (3, 'RES', 2, 2, 2, 4, 0, 0, 5);"
				+ "UPDATE PRTSTK SET QTYRSV = 4 WHERE STKKEY = 2;");
			ViewResult saved = Request().Run(Open("RFR"), "SaveReturnFromReserve", new Dictionary<string, object> { { "ebResTransNumber", "3" }, { "ebStockArea", "MAIN" },
				{ "ebLocationName", "A1" }, { "ebPartNumber", "P-100" }, { "ebQuantity", quantity }, { "ebDate", "" } }, "btnSave");
			Assert.Equal("The quantity to return must be greater than zero.", saved.Commands.OfType<CmdShowMessageBox>().Single().Message);
			// One query checks that reserved is still 4, returned is 0 and no RFR transaction
			// exists.
			Assert.Equal("4.0 0.0 0", Scalar("SELECT QTYRSV || ' ' || (SELECT QTYRET FROM PRTTRNV WHERE TRNNO = 3) || ' ' || (SELECT COUNT(*) FROM PRTTRNV WHERE TRNTYPE = 'RFR') FROM PRTSTK WHERE STKKEY = 2"));
		}

		[Fact]
		public void ReturnToVendorTakesThePartsFromStockWithItsRmaNumber()
		{
			string rtv;
			ViewResult saved = ReturnToVendor(out rtv, "2");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// Returning 2 to the vendor from the 5 left after the issue leaves 3.
			Assert.Equal(3.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal("RTV 2.0 RMA-7 Damaged", Scalar("SELECT TRNTYPE || ' ' || NUMRET || ' ' || RMANO || ' ' || REASON FROM INVENTORY.PRTTRNV WHERE TRNNO = 3"));
			AssertShown(rtv, "PostAddTransaction.aspx");
		}

		[Theory]
		[InlineData("2", "A 2.0", null)]
		[InlineData("5", "L 0.0", "The quantity returned exceeds the quantity delivered on the purchase order.")]
		public void ReturnToVendorAgainstAPurchaseOrderDeliveryCountsItThereAndReopensIt(string quantity, string delivery, string message)
		{
			TestDatabase.Sql("INSERT INTO PO (POKEY) VALUES (3); INSERT INTO POLN (POLNKEY, POKEY, POLINENO, PRTKEY, ITEMTYPE, QTYORD) VALUES (2, 3, 1, 2, 1, 4);"
				+ "INSERT INTO PODLV (PODLVKEY, POKEY, POLNKEY, DLVNO, QTY, QTYRECVD, DLVSTATUS) VALUES (2, 3, 2, 1, 4, 4, 'L')");
			string rtv;
			ViewResult saved = ReturnToVendor(out rtv, quantity, "3");
			// A return of 2, within the 4 delivered, changes the delivery status and counts 2
			// returned; a return of 5 is refused with a message and leaves the delivery as seeded.
			Assert.Equal(delivery, Scalar("SELECT DLVSTATUS || ' ' || QTYRET FROM INVENTORY.PODLV WHERE PODLVKEY = 2"));
			Assert.Equal(message, saved.Commands.OfType<CmdShowMessageBox>().Select(c => c.Message).SingleOrDefault());
			// Only an accepted return writes an RTV row linking order, line and delivery keys;
			// when refused there is no row, and the expected value is null.
			Assert.Equal(message == null ? "3 2 2" : null, TestDatabase.Sql("SELECT POKEY || ' ' || POLNKEY || ' ' || PODLVKEY FROM INVENTORY.PRTTRNV WHERE TRNTYPE = 'RTV'").Rows.Cast<System.Data.DataRow>().Select(r => r[0]).SingleOrDefault());
		}

		[Theory]
		[InlineData("50", 0, "QtyNotEnoughForReturn.aspx", 0.0)]
		[InlineData("4", 3, "QtyAvailableForReturn.aspx", 1.0)]
		public void ReturnToVendorOfMoreThanThereIsPromptsThenReturnsAll(string quantity, int reserved, string prompt, double left)
		{
			TestDatabase.Sql("UPDATE PRTSTK SET QTYRSV = " + reserved + " WHERE STKKEY = 2");
			string rtv;
			// A request of 50 exceeds the 5 on hand, and ReturnAll then takes all 5. With 3
			// reserved, 4 exceeds the 2 unreserved but not the 5 on hand, so a different prompt
			// shows, and ReturnAll leaves 5 - 4 = 1.
			ViewResult saved = ReturnToVendor(out rtv, quantity);
			Assert.Equal("~/Inventory/Transactions/" + prompt, saved.View.Url);
			// The prompt itself changes no stock.
			Assert.Equal(5.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			AssertShown(rtv, prompt);

			ViewResult returned = Request().Run(rtv, "ReturnAll", new Dictionary<string, object>(), "tbReturnAll");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", returned.View.Url);
			Assert.Equal(left, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
		}
	}
}
