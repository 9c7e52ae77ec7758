/*
 * Each test starts from a direct shipment that the constructor saves through the menu: 3 of P-100
 * at 4.00 to work order 5, stored as transaction 2. The tests check that the shipment is received
 * and issued in one step and that a shipment with vendor boxes posting nothing still saves. They
 * also check that a return, whether picked from its lookup or typed, is counted against the
 * shipment, and that an over-large return first leads to a page offering the shipped quantity.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The direct shipment jobs from the menu: TransactionsApplet "DIR" (3 of P-100 at 4.00 to work order 5: transaction 2) and "RFD" of it.</summary>
	public class DirectShipmentTests : MenuTests
	{
		public DirectShipmentTests()
		{
			// The constructor runs before every test, so each test finds transaction 2 already
			// stored, and its own first new transaction is number 3.
			string dir = Open("DIR");
			ViewResult saved = Request().Run(dir, "PreSaveDirectShipment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "P-100" },
				{ "ebQuantity", "3" }, { "ebUnitCost", "4.00" }, { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" },
				{ "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebVendor", "" }, { "ebVendorCatalog", "" }, { "ebPurchaseOrder", "" },
				{ "ebPOLineItem", "" }, { "ebPODelivery", "" }, { "ebPackingSlipNumber", "" }, { "ebDate", "" } }, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			AssertShown(dir, "PostAddTransaction.aspx");
		}

		/// <summary>A direct shipment whose vendor part number box posts nothing (no vendor catalog) is saved as one left blank.</summary>
		[Fact]
		public void DirectShipmentWithNoVendorCatalogIsSaved()
		{
			string dir = Open("DIR");
			// Vendor and vendor catalog post null, as boxes that post nothing, rather than empty
			// text.
			ViewResult saved = Request().Run(dir, "PreSaveDirectShipment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "P-100" },
				{ "ebQuantity", "2" }, { "ebUnitCost", "4.00" }, { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" },
				{ "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebVendor", null }, { "ebVendorCatalog", null }, { "ebPurchaseOrder", "" },
				{ "ebPOLineItem", "" }, { "ebPODelivery", "" }, { "ebPackingSlipNumber", "" }, { "ebDate", "" } }, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal("DIR 2.0", Scalar("SELECT TRNTYPE || ' ' || TRNQTY FROM INVENTORY.PRTTRNV WHERE TRNNO = 3"));
			AssertShown(dir, "PostAddTransaction.aspx");
		}

		/// <summary>Opens the return page from the menu and saves a return of the direct shipment with that quantity.</summary>
		ViewResult Return(string rfd, string quantity)
		{
			return Request().Run(rfd, "PreSaveReturnFromDirectShipment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "P-100" },
				{ "ebDirTransNumber", "2" }, { "ebQuantity", quantity }, { "cbReopenPO", false }, { "ebRMANumber", "RMA-9" }, { "ebDate", "" } }, "btnSave");
		}

		[Fact]
		public void DirectShipmentIsReceivedAndIssuedToTheWorkOrderAtOnce()
		{
			// Worked: TRNQTY and NUMRECVD are both 3, UNITCST is 4, WONO is 5 and the area key is
			// 2.
			Assert.Equal("DIR 3.0 3.0 4 5 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || NUMRECVD || ' ' || UNITCST || ' ' || WONO || ' ' || STKAREAKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			// The receipt and the issue share one transaction row.
			Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
			// On hand stays at 10 because the 3 received go straight to the work order, whose
			// material cost row shows 3 used.
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(3.0, Scalar("SELECT QTYUSED FROM INVENTORY.MATCOST WHERE TRNNO = 2"));
		}
	
		[Fact]
		public void ReturnOfTheDirectShipmentChosenInItsLookupCountsOnIt()
		{
			string rfd = Open("RFD");
			// Running the rule with ebDirTransNumber as the source opens the shipment lookup; only
			// the lookup's applet id is kept.
			string lookup = Request().Run(rfd, "OpenDirectShipment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "P-100" },
				{ "ebDirTransNumber", "" }, { "ebQuantity", "" } }, "ebDirTransNumber").AppletId;
			Request().Run(lookup, "PerformSearch", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "P-100" }, { "ebPartDescription", "" } }, "btnSearch");
			GridState grid = (GridState)Request().Show(lookup).Controls["gdSearch"];
			// Only transaction 2 is listed for MAIN and P-100, and each row's first cell is the
			// transaction number.
			Assert.Equal(new[] { 2 }, grid.Data.Cast<System.Data.DataRowView>().Select(r => System.Convert.ToInt32(r[0])));
			// Marks the row keyed 2 as chosen, with no edited cells, before SelectRow posts the
			// grid.
			grid.Post(new object[] { 2 }, new Dictionary<object, Dictionary<string, object>>());
			Request().Run(lookup, "SelectRow", new Dictionary<string, object> { { "gdSearch", grid } }, "gdSearch");
			// Closing the lookup put the chosen number into the return page's box.
			Assert.Equal(2, Request().Show(rfd).Controls["ebDirTransNumber"]);

			ViewResult saved = Return(rfd, "1");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// Worked: the return is transaction 3, giving back 1 of shipment 2 under RMA-9, and
			// the shipment's QTYRET becomes 1.
			Assert.Equal("RFD 1.0 2 RMA-9", Scalar("SELECT TRNTYPE || ' ' || NUMRET || ' ' || DSTRNNO || ' ' || RMANO FROM INVENTORY.PRTTRNV WHERE TRNNO = 3"));
			Assert.Equal(1.0, Scalar("SELECT QTYRET FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			// On hand still reads 10 after the return.
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			AssertShown(rfd, "PostAddTransaction.aspx");
		}

		[Fact]
		public void ReturningMoreThanWasShippedPromptsWithWhatIsLeftThenReturnsIt()
		{
			string rfd = Open("RFD");
			ViewResult saved = Return(rfd, "5");
			// Returning 5 is more than the 3 shipped, so the rule shows a question page instead of
			// saving.
			Assert.Equal("~/Inventory/Transactions/QtyMoreForRFD.aspx", saved.View.Url);
			AssertShown(saved.AppletId, "QtyMoreForRFD.aspx");
			// No return is written while the question page is open.
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNTYPE = 'RFD'"));

			// Answering with the original quantity returns all 3 shipped, as QTYRET then shows.
			ViewResult returned = Request().Run(saved.AppletId, "ReturnOriginalDirectShipment", new Dictionary<string, object>(), "tbReturnOriginalQty");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", returned.View.Url);
			Assert.Equal(3.0, Scalar("SELECT QTYRET FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
		}
	}
}
