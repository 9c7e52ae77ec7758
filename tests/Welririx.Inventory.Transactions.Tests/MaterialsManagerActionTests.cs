/*
 * Drives the Materials Manager's bulk actions through applet requests against the test database,
 * then checks the transactions, stock quantities, serial numbers and messages they leave. Most
 * tests follow the same path: Action searches the manager, chooses rows and opens an action
 * applet; Edit types cell values through the grid's row-edit rule; Save posts the header with a
 * save rule; Track answers each serial number page that the save opens; AssertFinished checks the
 * finish page. The manager applet's id is kept in a field and reused by later Action calls in the
 * same test. Serve, FinishPage and WorkerRequest run the finish page through System.Web itself, so
 * a real form post can be checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The Materials Manager's actions on the chosen items of MAIN (P-100 10 at A1, P-200 4 at B1): a row each, one transaction a row.</summary>
	public class MaterialsManagerActionTests : MenuTests
	{
		/// <summary>
		/// Id of the Materials Manager applet opened by the first Action call. xUnit creates a new
		/// instance of the class for each test, so it is shared only among the steps of one test,
		/// such as an assembly followed by a disassembly.
		/// </summary>
		string m_Manager;

		/// <summary>Searches MAIN in the Materials Manager, chooses these rows of its stock items or requisition lines and presses the action's button; shows its page.</summary>
		string Action(string button, string grid = "gStockItems", params object[] keys)
		{
			// The manager is opened once per test; later calls reuse it, so closing an action
			// applet returns to the same manager.
			m_Manager = m_Manager ?? Request().Open("Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet").AppletId;
			// The search runs again on every call, so the grid shows the stock left by an earlier
			// action in the same test before rows are chosen from it.
			Request().Run(m_Manager, "Search", new Dictionary<string, object> { { "ebStockArea", "MAIN" } }, "btnSearch");
			GridState items = (GridState)Request().Show(m_Manager).Controls[grid];
			// Only a selection is posted here, with no cell edits. The tests pass stock item keys
			// as long values and requisition line keys as int values.
			items.Post(keys, new Dictionary<object, Dictionary<string, object>>());
			// The stock item grid opens its actions through OpenAction, and the requisition lines
			// grid through OpenFulfillment. The clicked button is the sender, so it decides which
			// action page opens.
			string applet = Request().Run(m_Manager, grid == "gStockItems" ? "OpenAction" : "OpenFulfillment", new Dictionary<string, object> { { grid, items } }, button).AppletId;
			// Showing the new applet at once makes a page that fails to load stop the test here,
			// before any edit is made.
			Assert.True(Request().Show(applet).Result.IsSuccess);
			return applet;
		}

		/// <summary>The header's fields as the page posts them (the transfer's destination MAIN).</summary>
		static Dictionary<string, object> Header(string workOrder = "5")
		{
			// Boxes the tests leave blank are posted as empty strings, as a page would post them.
			// Fulfillment and direct shipment saves pass an empty work order, so the requisition's
			// own work order is the only one in play.
			return new Dictionary<string, object> { { "ebWorkOrderNumber", workOrder }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" },
				{ "ebDestinationStockArea", "MAIN" }, { "ebDate", "" }, { "HTMLComments", "" } };
		}

		/// <summary>Types values into cells of a row (by its gcKey; "gcX=value;...") and leaves them: the grid's row-edit rule runs.</summary>
		ViewResult Edit(string applet, string grid, object key, string cells)
		{
			GridState state = (GridState)Request().Show(applet).Controls[grid];
			// The cells string "gcReceiptQty=2;gcUnitCost=3" becomes {gcReceiptQty: "2",
			// gcUnitCost: "3"}, and the values stay strings. Only the text between the first and
			// second '=' is kept. A repeated column makes ToDictionary throw, and an empty string
			// has no '=' part, so indexing [1] throws. The key is the action grid's row key, not
			// the stock item key: stock items 2 and 3 become rows 1 and 2.
			state.Post(new object[0], new Dictionary<object, Dictionary<string, object>> { { key, cells.Split(';').ToDictionary(c => c.Split('=')[0], c => (object)c.Split('=')[1]) } }, key);
			Dictionary<string, object> posted = Header();
			posted[grid] = state;
			// The full header travels with the grid, as the page posts it. The result is returned
			// so tests can read the validation commands that the row rule raises.
			return Request().Run(applet, "OnRowEdit", posted, grid);
		}

		/// <summary>
		/// Presses Save on an action page under the named rule. It posts only the header fields,
		/// because the grid's rows were already posted by Edit. The result is the next page: the
		/// finish page, a serial number page, or the same page with a message.
		/// </summary>
		ViewResult Save(string applet, string rule, string workOrder = "5")
		{
			return Request().Run(applet, rule, Header(workOrder), "btnSave");
		}

		/// <summary>FinishTransaction shows without an error box.</summary>
		void AssertFinished(string applet)
		{
			ViewResult shown = Request().Show(applet);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", shown.View.Url);
			Assert.True(shown.Result.IsSuccess, shown.Result.Description);
			// No commands means the page raised no message box and no validation message when it
			// was shown again.
			Assert.Empty(shown.Commands);
		}

		/// <summary>Serialized S-1 at MAIN/A1 (stock item 4, its primary location), these serial numbers on hand there.</summary>
		static void Serialized(params string[] onHand)
		{
			// Stock item 4 of part 4 gets a QTYONHAND equal to the number of serials. Serialized()
			// with no arguments leaves S-1 with 0 on hand and no lots, ready for receipts.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC, SERIALIZED) VALUES (4, 'S-1', 'Serial', 1);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND, PRIMARYLOC) VALUES (4, 4, 2, 2, " + onHand.Length + ", 'Y');");
			for (int i = 0; i < onHand.Length; i++)
			{
				// Lot row and lot-stock row share the key i + 2, and each holds 1.
				// Serialized("A1", "A2") gives lots 2 (A1) and 3 (A2), both at stock item 4.
				TestDatabase.Sql("INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO) VALUES (" + (i + 2) + ", 4, '" + onHand[i] + "'); INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (" + (i + 2) + ", 4, " + (i + 2) + ", 1);");
			}
		}

		/// <summary>Answers the serial number popup shown: the entry popup with these numbers typed in, the issue-side one with the rows of these numbers chosen.</summary>
		ViewResult Track(ViewResult popup, params string[] serials)
		{
			ViewResult shown = Request().Show(popup.AppletId);
			Assert.True(shown.Result.IsSuccess, shown.Result.Description);
			Dictionary<string, object> posted = new Dictionary<string, object>();
			// Pages whose URL ends in "Popup.aspx" choose serials already in stock. Other pages,
			// such as SerializedPart.aspx, take newly typed serials. The dictionary built above is
			// used only on the typing path.
			if (popup.View.Url.EndsWith("Popup.aspx"))
			{
				GridState grid = (GridState)shown.Controls["gdSearch"];
				// Rows whose column 1 equals one of the serials are chosen, and the keys in their
				// column 0 are posted as the selection. A serial with no matching row is left out
				// without an error.
				grid.Post(grid.Data.Cast<System.Data.DataRowView>().Where(r => serials.Contains((string)r[1])).Select(r => r[0]).ToList(), new Dictionary<object, Dictionary<string, object>>());
				return Request().Run(popup.AppletId, "OnSelect", new Dictionary<string, object> { { "gdSearch", grid } }, "btnSelect");
			}
			// Each serial fills one numbered row of the entry page, in the order given, with the
			// default date for expiry. The returned page may be the next serial page, so calls to
			// Track can be chained.
			for (int i = 0; i < serials.Length; i++)
			{
				posted["row" + i + "_Serial"] = serials[i];
				posted["row" + i + "_ExpDate"] = Welririx.Core.NullDefault.DateTimeDefault;
			}
			return Request().Run(popup.AppletId, "OnSave", posted, "btnSave");
		}

		/// <summary>
		/// Lists every lot-stock row as "serial stock-item quantity", ordered by serial and then
		/// stock item. For example, "A2 4 0.0, A2 6 1.0" means A2 left stock item 4 for stock item
		/// 6 and its old row stayed at 0.
		/// </summary>
		const string Serials = "SELECT GROUP_CONCAT(SERNO || ' ' || STKKEY || ' ' || QTY, ', ') FROM (SELECT L.SERNO, S.STKKEY, S.QTY FROM INVENTORY.PRTLTSK S"
			+ " JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = S.STKLOTKEY ORDER BY L.SERNO, S.STKKEY)";

		[Fact]
		public void BulkIssueMakesAnIssueOfEachItemAndListsThem()
		{
			// Stock items 2 (P-100, 10 on hand) and 3 (P-200, 4 on hand) become rows 1 and 2 of
			// the issue grid.
			string issue = Action("btnIssue", "gStockItems", 2L, 3L);
			Edit(issue, "gIssue", 1, "gcIssueQty=2");
			Edit(issue, "gIssue", 2, "gcIssueQty=1");
			ViewResult saved = Save(issue, "MaterialsManagerPreSaveIssue");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", saved.View.Url);
			// The transactions this test makes are numbered from 2 up, so TRNNO > 1 lists just
			// these. Each row gives its own ISS on work order 5, which comes from Header.
			Assert.Equal(new object[] { "ISS 2.0 2 5", "ISS 1.0 3 5" }, TestDatabase.Sql("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || WONO FROM INVENTORY.PRTTRNV WHERE TRNNO > 1 ORDER BY TRNNO").Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
			AssertFinished(issue);

			// After the close, the manager's grid already holds 10 - 2 = 8 and 4 - 1 = 3 without
			// another search.
			Request().Run(issue, "DefaultCloseRule", null, "btnClose");
			GridState items = (GridState)Request().Show(m_Manager).Controls["gStockItems"];
			Assert.Equal(new object[] { 8.0, 3.0 }, items.Data.Cast<System.Data.DataRowView>().Select(r => r["gcQtyOnHand"]));
		}
	
		[Fact]
		public void BulkReceiptMakesAReceiptOfEachItem()
		{
			string receipt = Action("btnReceipt", "gStockItems", 2L, 3L);
			Edit(receipt, "gReceipt", 1, "gcReceiptQty=2;gcUnitCost=3");
			Edit(receipt, "gReceipt", 2, "gcReceiptQty=1;gcUnitCost=1.5");
			ViewResult saved = Save(receipt, "MaterialsManagerPreSaveReceipt");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal(new object[] { "REC 2.0 2 3", "REC 1.0 3 1.5" }, TestDatabase.Sql("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || UNITCST FROM INVENTORY.PRTTRNV WHERE TRNNO > 1 ORDER BY TRNNO").Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
			// Receipts add on hand: 10 + 2 = 12 for P-100 and 4 + 1 = 5 for P-200.
			Assert.Equal("12.0 5.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY > 1 ORDER BY STKKEY)"));
			AssertFinished(receipt);
		}

		[Fact]
		public void BulkReceiptOfASerializedPartTakesTheSerialNumbersEntered()
		{
			// S-1 starts with nothing on hand, so both of its serials have to be typed in as new
			// ones.
			Serialized();
			string receipt = Action("btnReceipt", "gStockItems", 2L, 4L);
			Edit(receipt, "gReceipt", 1, "gcReceiptQty=1;gcUnitCost=3");
			Edit(receipt, "gReceipt", 2, "gcReceiptQty=2;gcUnitCost=4");
			// The save stops at the serial entry page for the 2 S-1 parts, before the finish page.
			ViewResult popup = Save(receipt, "MaterialsManagerPreSaveReceipt");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPart.aspx", popup.View.Url);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Track(popup, "A1", "A2").View.Url);
			Assert.Equal("A1 4 1.0, A2 4 1.0", Scalar(Serials));
			// P-100 becomes 10 + 1, P-200 is not chosen and stays 4, and S-1 goes from 0 to the 2
			// serials entered.
			Assert.Equal("11.0 4.0 2.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY > 1 ORDER BY STKKEY)"));
			AssertFinished(receipt);
		}

		[Fact]
		public void ReceivingARequisitionLineReceivesItsPurchaseOrderDelivery()
		{
			TestDatabase.Sql("UPDATE PRTSTK SET PRIMARYLOC = 'Y'; INSERT INTO VENDOR (VNDKEY, VNDCODE) VALUES (2, 'ACME'); INSERT INTO PO (POKEY, VNDKEY) VALUES (11, 2);"
				+ "INSERT INTO POLN (POLNKEY, POKEY, POLINENO, PRTKEY, ITEMTYPE, QTYORD, UNITCST) VALUES (2, 11, 1, 3, 1, 2, 1.25);"
				+ "INSERT INTO PODLV (PODLVKEY, POKEY, POLNKEY, DLVNO, QTY, DLVSTATUS) VALUES (2, 11, 2, 1, 2, 'A'); INSERT INTO REQ (REQKEY, STKAREAKEY) VALUES (2, 2);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, ITEMTYPE, STATUS, VNDKEY) VALUES (2, 2, 1, 3, 2, 1, 'A', 2); INSERT INTO POREQ (POREQKEY, REQLNKEY, PODLVKEY) VALUES (2, 2, 2);");
			string receipt = Action("btnReceiptLines", "gRequisitionLines", 2);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/ReceiptReplenishment.aspx", Request().Show(receipt).View.Url);
			// No row is edited: the receipt takes its quantity and cost from the delivery tied to
			// the line.
			ViewResult saved = Save(receipt, "MaterialsManagerPreSaveReceipt");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// The receipt records the delivery key 2 and vendor 2, and the delivery's QTYRECVD
			// rises by the 2 received.
			Assert.Equal("REC 2.0 3 1.25 2 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || UNITCST || ' ' || PODLVKEY || ' ' || VNDKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			Assert.Equal(2.0, Scalar("SELECT QTYRECVD FROM INVENTORY.PODLV WHERE PODLVKEY = 2"));
			AssertFinished(receipt);
		}

		[Fact]
		public void ARequisitionLineWithNoPurchaseOrderIsNotListedWithThePreviousLinesOrder()
		{
			TestDatabase.Sql("UPDATE PRTSTK SET PRIMARYLOC = 'Y'; INSERT INTO VENDOR (VNDKEY, VNDCODE) VALUES (2, 'ACME'); INSERT INTO PO (POKEY, VNDKEY) VALUES (11, 2);"
				+ "INSERT INTO POLN (POLNKEY, POKEY, POLINENO, PRTKEY, ITEMTYPE, QTYORD, UNITCST) VALUES (2, 11, 1, 3, 1, 2, 1.25);"
				+ "INSERT INTO PODLV (PODLVKEY, POKEY, POLNKEY, DLVNO, QTY, DLVSTATUS) VALUES (2, 11, 2, 1, 2, 'A'); INSERT INTO REQ (REQKEY, STKAREAKEY) VALUES (2, 2);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, ITEMTYPE, STATUS, VNDKEY) VALUES (2, 2, 1, 3, 2, 1, 'A', 2), (3, 2, 2, 2, 1, 1, 'A', 2); INSERT INTO POREQ (POREQKEY, REQLNKEY, PODLVKEY) VALUES (2, 2, 2);");
			GridState rows = (GridState)Request().Show(Action("btnReceiptLines", "gRequisitionLines", 2, 3)).Controls["gReceipt"];
			Assert.Equal(new object[] { "P-200 11 1.25", "P-100 0 0" }, rows.Data.Cast<System.Data.DataRowView>().Select(r => r["gcPartNumber"] + " " + r["gcPONum"] + " " + r["gcUnitCost"]));
		}

		/// <summary>Opens the PO Receipt and types PO 10 (ACME; an open delivery of 5 P-100 and one of 3 P-200): its deliveries are listed.</summary>
		string POReceipt(string purchaseOrder = "10")
		{
			// Every stock item is made primary here, so each delivery has a location to go to.
			TestDatabase.Sql("UPDATE PRTSTK SET PRIMARYLOC = 'Y'; INSERT INTO VENDOR (VNDKEY, VNDCODE) VALUES (2, 'ACME'); INSERT INTO PO (POKEY, VNDKEY) VALUES (10, 2);"
				+ "INSERT INTO POLN (POLNKEY, POKEY, POLINENO, PRTKEY, ITEMTYPE, QTYORD) VALUES (2, 10, 1, 2, 1, 5), (3, 10, 2, 3, 1, 3);"
				+ "INSERT INTO PODLV (PODLVKEY, POKEY, POLNKEY, DLVNO, QTY, DLVSTATUS) VALUES (2, 10, 2, 1, 5, 'A'), (3, 10, 3, 1, 3, 'A');");
			// No rows are chosen: the PO Receipt page lists the deliveries of the PO that is typed
			// in, not the stock items.
			string receipt = Action("btnPOReceipt");
			GrantAllStockAreas();
			// Posting ebPONum as the sender acts as leaving the PO number box; LoadPO then fills
			// gPOReceipt with the deliveries.
			Request().Run(receipt, "LoadPO", new Dictionary<string, object> { { "ebPONum", purchaseOrder } }, "ebPONum");
			return receipt;
		}

		[Fact]
		public void POReceiptReceivesEachOpenDeliveryOfThePurchaseOrder()
		{
			string receipt = POReceipt();
			Edit(receipt, "gPOReceipt", 1, "gcReceivedQty=5;gcUnitCost=2");
			Edit(receipt, "gPOReceipt", 2, "gcReceivedQty=3;gcUnitCost=1");
			ViewResult saved = Save(receipt, "MaterialsManagerSavePrePOReceipt");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal("5.0 3.0", Scalar("SELECT GROUP_CONCAT(QTYRECVD, ' ') FROM (SELECT QTYRECVD FROM INVENTORY.PODLV WHERE PODLVKEY > 1 ORDER BY PODLVKEY)"));
			// Deliveries of 5 and 3 are received, giving 10 + 5 = 15 for P-100 and 4 + 3 = 7 for
			// P-200.
			Assert.Equal("15.0 7.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY > 1 ORDER BY STKKEY)"));
			AssertFinished(receipt);
		}

		[Fact]
		public void BulkDirectShipmentShipsEachRequisitionLineToItsWorkOrder()
		{
			GrantAllStockAreas();
			TestDatabase.Sql("UPDATE PRTSTK SET PRIMARYLOC = 'Y'; INSERT INTO REQ (REQKEY, STKAREAKEY, WONO) VALUES (2, 2, 5);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, REQTYPE, STATUS) VALUES (2, 2, 1, 2, 1, 3, 'A');");
			string shipment = Action("btnDirectShipmentLines", "gRequisitionLines", 2);
			Edit(shipment, "gDirectShipment", 1, "gcUnitCost=4");
			// The work order is left empty, so the 5 in the DIR transaction comes from requisition
			// 2.
			ViewResult saved = Save(shipment, "MaterialsManagerPreSaveDirectShipment", "");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal("DIR 1.0 5 4", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || WONO || ' ' || UNITCST FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			Assert.Equal(1.0, Scalar("SELECT QTYISS FROM INVENTORY.REQLN WHERE REQLNKEY = 2"));
			// A direct shipment counts on the line's QTYISS, but P-100's stock item 2 keeps its 10
			// on hand.
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			AssertFinished(shipment);
		}

		[Fact]
		public void BulkAssembleAndDisassembleMoveTheKitsParts()
		{
			// Kit K-1 (part 4) holds 2 P-100 and 1 P-200, and its stock item 4 starts at 0.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (4, 'K-1', 'Kit'); INSERT INTO PRTSUB (KITKEY, PRTKEY, SUBPRTKEY, QTYPERKIT) VALUES (2, 4, 2, 2), (3, 4, 3, 1);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 4, 2, 2, 0); UPDATE PRTSTK SET PRIMARYLOC = 'Y';");
			const string Stock = "SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY > 1 ORDER BY STKKEY)";
			string assemble = Action("btnAssemble", "gStockItems", 4L);
			Edit(assemble, "gAssemble", 1, "gcQty=1");
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Save(assemble, "MaterialsManagerPreSaveAssemble").View.Url);
			// Assembling 1 kit takes 2 P-100 (10 → 8) and 1 P-200 (4 → 3) and adds 1 kit.
			Assert.Equal("8.0 3.0 1.0", Scalar(Stock));
			AssertFinished(assemble);
			Request().Run(assemble, "DefaultCloseRule", null, "btnClose");

			// The second Action call reuses the manager, whose search now shows the kit with 1 on
			// hand.
			string disassemble = Action("btnDisassemble", "gStockItems", 4L);
			Edit(disassemble, "gDisassemble", 1, "gcQty=1");
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Save(disassemble, "MaterialsManagerPreSaveDisassemble").View.Url);
			// Disassembling the kit returns its parts, so stock goes back to 10, 4 and 0.
			Assert.Equal("10.0 4.0 0.0", Scalar(Stock));
			AssertFinished(disassemble);
		}

		[Fact]
		public void POReceiptOfASerializedPartTakesTheSerialNumbersEntered()
		{
			Serialized();
			// PO 10 has no vendor row, and its single delivery, key 2, is 2 of S-1.
			TestDatabase.Sql("INSERT INTO PO (POKEY) VALUES (10); INSERT INTO POLN (POLNKEY, POKEY, POLINENO, PRTKEY, ITEMTYPE, QTYORD) VALUES (2, 10, 1, 4, 1, 2);"
				+ "INSERT INTO PODLV (PODLVKEY, POKEY, POLNKEY, DLVNO, QTY, DLVSTATUS) VALUES (2, 10, 2, 1, 2, 'A');");
			string receipt = Action("btnPOReceipt");
			GrantAllStockAreas();
			Request().Run(receipt, "LoadPO", new Dictionary<string, object> { { "ebPONum", "10" } }, "ebPONum");
			Edit(receipt, "gPOReceipt", 1, "gcReceivedQty=2;gcUnitCost=2");
			ViewResult popup = Save(receipt, "MaterialsManagerSavePrePOReceipt");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPart.aspx", popup.View.Url);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Track(popup, "A1", "A2").View.Url);
			Assert.Equal("A1 4 1.0, A2 4 1.0", Scalar(Serials));
			Assert.Equal(2.0, Scalar("SELECT QTYRECVD FROM INVENTORY.PODLV WHERE PODLVKEY = 2"));
			AssertFinished(receipt);
		}

		/// <summary>Serialized S-1 (A1 on hand) and S-2 (B1 on hand), stock items 4 and 5 at MAIN/A1; PO 10 has a delivery of 1 of each.</summary>
		static void TwoSerialized()
		{
			Serialized("A1");
			// S-2 uses lot key 10, apart from key 2, which Serialized gives A1.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC, SERIALIZED) VALUES (5, 'S-2', 'Serial', 1); INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND, PRIMARYLOC) VALUES (5, 5, 2, 2, 1, 'Y');"
				+ "INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO) VALUES (10, 5, 'B1'); INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (10, 5, 10, 1);"
				+ "INSERT INTO PO (POKEY) VALUES (10); INSERT INTO POLN (POLNKEY, POKEY, POLINENO, PRTKEY, ITEMTYPE, QTYORD) VALUES (2, 10, 1, 4, 1, 1), (3, 10, 2, 5, 1, 1);"
				+ "INSERT INTO PODLV (PODLVKEY, POKEY, POLNKEY, DLVNO, QTY, DLVSTATUS) VALUES (2, 10, 2, 1, 1, 'A'), (3, 10, 3, 1, 1, 'A');");
		}

		/// <summary>The serial number popup of S-1 or S-2 closed without its numbers (the first, or the second after the first's are entered): Save pressed again asks for both again and saves.</summary>
		[Theory]
		[InlineData("btnPOReceipt", "gPOReceipt", "gcReceivedQty=1;gcUnitCost=2", "MaterialsManagerSavePrePOReceipt", 0, "N1", "N2")]
		[InlineData("btnPOReceipt", "gPOReceipt", "gcReceivedQty=1;gcUnitCost=2", "MaterialsManagerSavePrePOReceipt", 1, "N1", "N2")]
		[InlineData("btnIssue", "gIssue", "gcIssueQty=1", "MaterialsManagerPreSaveIssue", 1, "A1", "B1")]
		public void ASaveAfterATrackedPartPopupClosedWithoutNumbersAsksAgainAndSaves(string button, string grid, string cells, string rule, int entered, string first, string second)
		{
			TwoSerialized();
			string applet = Action(button, "gStockItems", 4L, 5L);
			// The PO Receipt lists deliveries only after a PO is loaded. The issue case works on
			// the chosen stock items 4 and 5 directly.
			if (button == "btnPOReceipt")
			{
				GrantAllStockAreas();
				Request().Run(applet, "LoadPO", new Dictionary<string, object> { { "ebPONum", "10" } }, "ebPONum");
			}
			Edit(applet, grid, 1, cells);
			Edit(applet, grid, 2, cells);
			ViewResult popup = Save(applet, rule);
			// With entered 0 the first serial page is closed with nothing typed. With entered 1
			// the first serial is given, and the page that comes next is closed.
			if (entered > 0) popup = Track(popup, first);
			Request().Run(popup.AppletId, "DefaultCloseRule", null, "btnCancel");
			// A second Save asks again for both serials, first then second, even when one was
			// given before the close.
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Track(Track(Save(applet, rule), first), second).View.Url);
			// Exactly two transactions prove that the closed attempt saved nothing and the retry
			// saved each row once.
			Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
			AssertFinished(applet);
		}

		/// <summary>Two rows of S-1 (A1, A2 on hand): at A1 and B1, a line each of requisition 2, or two deliveries of PO 10; their serial numbers are asked and the save is refused with the business reason, not broken.</summary>
		[Theory]
		[InlineData("btnReceipt", "gStockItems", "gReceipt", 1, "gcReceiptQty=1;gcUnitCost=3", "MaterialsManagerPreSaveReceipt", "Serial number N2 is active.", "N1", "N2")]
		[InlineData("btnIssueLines", "gRequisitionLines", "gIssue", 2, "gcIssueQty=1", "MaterialsManagerPreSaveIssue", "Serial number or lot A1 is not in stock at this location.", "A1")]
		[InlineData("btnPOReceipt", "gStockItems", "gPOReceipt", 1, "gcReceivedQty=1;gcUnitCost=2", "MaterialsManagerSavePrePOReceipt", "Serial number N2 is active.", "N1", "N2")]
		public void TwoRowsOfOneSerializedPartAreRefusedAndSaveNothing(string button, string items, string grid, int first, string cells, string rule, string message, params string[] serials)
		{
			Serialized("A1", "A2");
			// Stock item 6 holds S-1 at location key 3 with no quantity. Requisition 2 has two
			// lines of S-1, and PO 10 has two deliveries of 1 each under one line.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (6, 4, 2, 3); INSERT INTO REQ (REQKEY, STKAREAKEY) VALUES (2, 2);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, STATUS) VALUES (2, 2, 1, 4, 1, 'A'), (3, 2, 2, 4, 1, 'A'); INSERT INTO PO (POKEY) VALUES (10);"
				+ "INSERT INTO POLN (POLNKEY, POKEY, POLINENO, PRTKEY, ITEMTYPE, QTYORD) VALUES (2, 10, 1, 4, 1, 2);"
				+ "INSERT INTO PODLV (PODLVKEY, POKEY, POLNKEY, DLVNO, QTY, DLVSTATUS) VALUES (2, 10, 2, 1, 1, 'A'), (3, 10, 2, 2, 1, 'A');");
			string applet = Action(button, items, items == "gStockItems" ? new object[] { 4L, 6L } : new object[] { 2, 3 });
			if (button == "btnPOReceipt")
			{
				GrantAllStockAreas();
				Request().Run(applet, "LoadPO", new Dictionary<string, object> { { "ebPONum", "10" } }, "ebPONum");
			}
			// Stock-item action grids number their rows from 1. The requisition issue grid is
			// keyed by line, so its rows start at 2.
			Edit(applet, grid, first, cells);
			Edit(applet, grid, first + 1, cells);
			ViewResult saved = Save(applet, rule, "");
			// Each serial answers one page in turn. The page that remains after the last one
			// carries the refusal, as a single message box.
			foreach (string serial in serials) saved = Track(saved, serial);
			// Single() requires exactly one message box: the business reason is shown once and
			// nothing else is raised.
			Assert.Equal(message, saved.Commands.OfType<CmdShowMessageBox>().Single().Message);
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		[Fact]
		public void BulkDirectShipmentOfASerializedPartRecordsTheSerialNumbersEnteredOnTheShipment()
		{
			Serialized();
			GrantAllStockAreas();
			// Requisition 2 is for work order 5, and its line is 1 of S-1, which has nothing on
			// hand.
			TestDatabase.Sql("INSERT INTO REQ (REQKEY, STKAREAKEY, WONO) VALUES (2, 2, 5); INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, REQTYPE, STATUS) VALUES (2, 2, 1, 4, 1, 3, 'A');");
			string shipment = Action("btnDirectShipmentLines", "gRequisitionLines", 2);
			Edit(shipment, "gDirectShipment", 1, "gcUnitCost=4");
			ViewResult popup = Save(shipment, "MaterialsManagerPreSaveDirectShipment", "");
			// The shipped serial is typed in as a new one (D1), not chosen from stock.
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Track(popup, "D1").View.Url);
			// PRTLTTN ties the DIR transaction to lot D1 with quantity 1, so the shipment records
			// its serial.
			Assert.Equal("DIR 5 D1 1.0", Scalar("SELECT V.TRNTYPE || ' ' || V.WONO || ' ' || L.SERNO || ' ' || T.QTY FROM INVENTORY.PRTLTTN T JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = T.STKLOTKEY"
				+ " JOIN INVENTORY.PRTTRNV V ON V.TRNNO = T.TRNNO"));
			AssertFinished(shipment);
		}

		[Fact]
		public void BulkAssembleAndDisassembleOfASerializedKitMoveTheSerialNumbersChosenAndEntered()
		{
			Serialized("A1", "A2");
			// Serialized kit K-1 (part 5) holds 2 P-100 and 1 S-1. Its stock item 5 has no
			// quantity set.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC, SERIALIZED) VALUES (5, 'K-1', 'Kit', 1); INSERT INTO PRTSUB (KITKEY, PRTKEY, SUBPRTKEY, QTYPERKIT) VALUES (2, 5, 2, 2), (3, 5, 4, 1);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (5, 5, 2, 2); UPDATE PRTSTK SET PRIMARYLOC = 'Y';");
			string assemble = Action("btnAssemble", "gStockItems", 5L);
			Edit(assemble, "gAssemble", 1, "gcQty=1");
			ViewResult popup = Save(assemble, "MaterialsManagerPreSaveAssemble");
			// Assembly first asks which S-1 in stock goes into the kit, then asks for the new
			// kit's serial.
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPartPopup.aspx", popup.View.Url);
			popup = Track(popup, "A2");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPart.aspx", popup.View.Url);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Track(popup, "K1").View.Url);
			// A2 is used up at stock item 4, while A1 stays there. The kit serial K1 is on hand at
			// the kit's stock item 5.
			Assert.Equal("A1 4 1.0, A2 4 0.0, K1 5 1.0", Scalar(Serials));
			AssertFinished(assemble);
			Request().Run(assemble, "DefaultCloseRule", null, "btnClose");

			string disassemble = Action("btnDisassemble", "gStockItems", 5L);
			Edit(disassemble, "gDisassemble", 1, "gcQty=1");
			popup = Save(disassemble, "MaterialsManagerPreSaveDisassemble");
			// Disassembly reverses the order: it first takes the returned S-1's serial as typed,
			// then chooses the kit to take apart.
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPart.aspx", popup.View.Url);
			popup = Track(popup, "A2");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPartPopup.aspx", popup.View.Url);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Track(popup, "K1").View.Url);
			// A2 is back at 1 and K1 is at 0, so the serials moved both ways.
			Assert.Equal("A1 4 1.0, A2 4 1.0, K1 5 0.0", Scalar(Serials));
			AssertFinished(disassemble);
		}

		[Fact]
		public void BulkDisassembleOfASerializedAndLotTrackedKitTakesTheKitChosen()
		{
			// K-2 is serialized and lot tracked and holds 2 P-100. It has 1 on hand as serial K1
			// in lot L1, lot-stock row 2.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC, SERIALIZED, LOTTRACKED) VALUES (5, 'K-2', 'Kit', 1, 1); INSERT INTO PRTSUB (KITKEY, PRTKEY, SUBPRTKEY, QTYPERKIT) VALUES (2, 5, 2, 2);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (5, 5, 2, 2, 1); UPDATE PRTSTK SET PRIMARYLOC = 'Y';"
				+ "INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO, LOTNO) VALUES (2, 5, 'K1', 'L1'); INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (2, 5, 2, 1);");
			string disassemble = Action("btnDisassemble", "gStockItems", 5L);
			Edit(disassemble, "gDisassemble", 1, "gcQty=1");
			ViewResult popup = Save(disassemble, "MaterialsManagerPreSaveDisassemble");
			// A part that is both serialized and lot tracked opens its own selection page. Track
			// still chooses it by serial, from column 1.
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedLotTrackedPopup.aspx", popup.View.Url);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Track(popup, "K1").View.Url);
			Assert.Equal(0.0, Scalar("SELECT QTY FROM INVENTORY.PRTLTSK WHERE LTSKKEY = 2"));
			// Taking K1 apart returns 2 P-100 (10 → 12). P-200 stays 4 and the kit's stock goes
			// from 1 to 0.
			Assert.Equal("12.0 4.0 0.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY > 1 ORDER BY STKKEY)"));
			AssertFinished(disassemble);
		}

		[Theory]
		[InlineData("btnIssue", "gIssue", "gcIssueQty=1", "MaterialsManagerPreSaveIssue", "", "A1 4 1.0, A2 4 0.0")]
		[InlineData("btnTransfer", "gTransfer", "gcTransferQty=1;gcDestLocation=B1", "MaterialsManagerPreSaveTransfer", "A1,A2", "A1 4 1.0, A2 4 0.0, A2 6 1.0")]
		[InlineData("btnAdjust", "gAdjust", "gcQtyOnHand=1", "MaterialsManagerPreSaveAdjust", "A1,A2", "A1 4 1.0, A2 4 0.0")]
		[InlineData("btnAdjust", "gAdjust", "gcQtyOnHand=3", "MaterialsManagerPreSaveAdjust", "A1", "A1 4 1.0, A2 4 1.0, A3 4 1.0")]
		public void BulkActionsOnASerializedPartMoveTheSerialNumbersChosenOrEntered(string button, string grid, string cells, string rule, string refused, string serials)
		{
			Serialized("A1", "A2");
			// Stock item 6 puts S-1 at location key 3, giving the transfer case its destination
			// B1.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (6, 4, 2, 3);");
			string applet = Action(button, "gStockItems", 4L);
			Edit(applet, grid, 1, cells);
			Dictionary<string, object> header = Header();
			// Every case also posts the header's unit cost dropdown, set to AVC, as the adjust
			// page posts it.
			header["ddbUnitCost"] = "AVC";
			// Cases with refused serials first save with a wrong answer: two serials chosen for a
			// quantity of 1, or A1 typed although it is already in stock. The case is then saved
			// again.
			if (refused.Length > 0)
			{
				// a save refused for the serial numbers given saves when tried again
				Track(Request().Run(applet, rule, header, "btnSave"), refused.Split(','));
				Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
			}
			ViewResult popup = Request().Run(applet, rule, header, "btnSave");
			// Selection pages get A2, chosen from stock. The entry page gets A3, typed as new.
			// This is the adjust to 3: 2 on hand plus 1 more.
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Track(popup, popup.View.Url.EndsWith("Popup.aspx") ? "A2" : "A3").View.Url);
			// Issuing 1 or adjusting to 1 leaves A2 at 0. Transferring 1 adds an A2 row at stock
			// item 6. Adjusting to 3 adds A3.
			Assert.Equal(serials, Scalar(Serials));
			AssertFinished(applet);
		}

		[Theory]
		[InlineData("gcReceivedQty=5;gcUnitCost=0", "gcUnitCost", "A unit cost is required when there is no packing slip.")]
		[InlineData("gcReceivedQty=5;gcUnitCost=2;gcLocation=C9", "gcLocation", "The part is not stocked at this location of the stock area.")]
		public void APOReceiptRowRefusedShowsWhyAtItsCell(string cells, string column, string message)
		{
			string receipt = POReceipt();
			// Single() requires exactly one validation message. Its control id is the grid and
			// column joined by '!'.
			CmdSetValidationMsg shown = Edit(receipt, "gPOReceipt", 1, cells).Commands.OfType<CmdSetValidationMsg>().Single();
			Assert.Equal("gPOReceipt!" + column, shown.ControlId);
			Assert.Equal(message, shown.Message);
		}

		[Fact]
		public void APOReceiptOfAPurchaseOrderWithNoOpenDeliveryIsRefused()
		{
			// PO 11 has no lines; POReceipt still sets up PO 10 but loads 11.
			TestDatabase.Sql("INSERT INTO PO (POKEY) VALUES (11);");
			string receipt = POReceipt("11");
			Assert.Equal("There is nothing to receive: choose a purchase order with open deliveries.",
				Save(receipt, "MaterialsManagerSavePrePOReceipt").Commands.OfType<CmdShowMessageBox>().Single().Message);
		}

		[Theory]
		[InlineData(2L, "1", "The part is not a kit.")]
		[InlineData(4L, "0", "The quantity of kits to assemble must be more than 0.")]
		[InlineData(4L, "10", "There are not enough parts in the stock area to assemble the kits.")]
		public void AnAssemblyRefusedSaysWhyAndSavesNothing(long stockItem, string kits, string message)
		{
			// The same kit as in the assembly test: K-1 holds 2 P-100 and 1 P-200, and its stock
			// item 4 starts at 0.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (4, 'K-1', 'Kit'); INSERT INTO PRTSUB (KITKEY, PRTKEY, SUBPRTKEY, QTYPERKIT) VALUES (2, 4, 2, 2), (3, 4, 3, 1);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 4, 2, 2, 0); UPDATE PRTSTK SET PRIMARYLOC = 'Y';");
			string assemble = Action("btnAssemble", "gStockItems", stockItem);
			Edit(assemble, "gAssemble", 1, "gcQty=" + kits);
			// With 10 kits the parts needed are 20 P-100 and 10 P-200, against 10 and 4 on hand.
			// First() reads only the first message box shown.
			Assert.Equal(message, Save(assemble, "MaterialsManagerPreSaveAssemble").Commands.OfType<CmdShowMessageBox>().First().Message);
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		/// <summary>
		/// Maps each action button to its save rule for the row-refusal theory; a button missing
		/// from the map makes the lookup throw.
		/// </summary>
		static readonly Dictionary<string, string> Saves = new Dictionary<string, string> { { "btnIssue", "MaterialsManagerPreSaveIssue" },
			{ "btnReserve", "MaterialsManagerSaveReserve" }, { "btnTransfer", "MaterialsManagerPreSaveTransfer" },
			{ "btnReceipt", "MaterialsManagerPreSaveReceipt" } };

		[Fact]
		public void BulkTransferMovesEachItemToItsDestinationLocation()
		{
			// Stock item 4 puts P-100 at location key 3 (B1), which the transfer names as its
			// destination.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (4, 2, 2, 3);");
			string transfer = Action("btnTransfer", "gStockItems", 2L);
			Edit(transfer, "gTransfer", 1, "gcTransferQty=3;gcDestLocation=B1");
			ViewResult saved = Save(transfer, "MaterialsManagerPreSaveTransfer");
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", saved.View.Url);
			// Moving 3 leaves 10 - 3 = 7 at stock item 2 and puts 3 at stock item 4.
			Assert.Equal("7.0 3.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY IN (2, 4) ORDER BY STKKEY)"));
			Assert.Equal("TFR 3.0 2 4", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || DSTSTKKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			AssertFinished(transfer);
		}

		[Fact]
		public void ABulkTransferWithARowRefusedSavesNoRowAndSaysWhy()
		{
			// Stock item 4 puts P-100 at B1 and stock item 5 puts P-200 at A1, so both
			// destinations exist.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (4, 2, 2, 3), (5, 3, 2, 2);");
			string transfer = Action("btnTransfer", "gStockItems", 2L, 3L);
			Edit(transfer, "gTransfer", 1, "gcTransferQty=3;gcDestLocation=B1");
			Edit(transfer, "gTransfer", 2, "gcTransferQty=1;gcDestLocation=A1");
			// The rows pass the edit checks with 10 on hand. On hand is cut to 2 only before the
			// save, so the save's own check refuses row 1 and row 2 is not moved either.
			TestDatabase.Sql("UPDATE PRTSTK SET QTYONHAND = 2 WHERE STKKEY = 2");
			Assert.Equal("Only 2 parts are available.", Save(transfer, "MaterialsManagerPreSaveTransfer").Commands.OfType<CmdShowMessageBox>().Single().Message);
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		[Fact]
		public void BulkAdjustSetsTheQuantityOnHandAddingPartsAtTheCostChosen()
		{
			string adjust = Action("btnAdjust", "gStockItems", 3L);
			Edit(adjust, "gAdjust", 1, "gcQtyOnHand=5");
			Dictionary<string, object> header = Header();
			header["ddbUnitCost"] = "AVC";
			ViewResult saved = Request().Run(adjust, "MaterialsManagerPreSaveAdjust", header, "btnSave");
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", saved.View.Url);
			Assert.Equal(5.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 3"));
			// Adjusting 4 to 5 records a TRNQTY of 5 and an ADJQTY of 1.
			Assert.Equal("ADJ 5.0 1.0 1", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || ADJQTY || ' ' || UNITCST FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			AssertFinished(adjust);
		}

		[Fact]
		public void ABulkAdjustWithARowRefusedAdjustsNoRow()
		{
			Serialized("A1", "A2");
			// Row order is not relied on: the check is only that a refusal stops both rows.
			string adjust = Action("btnAdjust", "gStockItems", 4L, 2L);
			Edit(adjust, "gAdjust", 1, "gcQtyOnHand=3");
			Edit(adjust, "gAdjust", 2, "gcQtyOnHand=5");
			Dictionary<string, object> header = Header();
			header["ddbUnitCost"] = "AVC";
			// A1 is already on hand, so it is refused as a new serial. Neither row is adjusted,
			// and P-100 keeps its 10.
			Assert.False(Track(Request().Run(adjust, "MaterialsManagerPreSaveAdjust", header, "btnSave"), "A1").Result.IsSuccess);
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
		}

		/// <summary>An action opened on the rows chosen in the Materials Manager's grid, or on stock item keys of which one (9) is no longer there, lists each item there.</summary>
		[Theory]
		[InlineData("Assemble", "gAssemble", true)]
		[InlineData("Disassemble", "gDisassemble", true)]
		[InlineData("Adjust", "gAdjust", true)]
		[InlineData("Transfer", "gTransfer", true)]
		[InlineData("Transfer", "gTransfer", false)]
		public void AnActionListsTheStockItemsItIsOpenedOn(string action, string grid, bool byRows)
		{
			// The manager is opened here directly, not through Action, because the action applet
			// is opened by type with its own arguments.
			m_Manager = Request().Open("Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet").AppletId;
			Request().Run(m_Manager, "Search", new Dictionary<string, object> { { "ebStockArea", "MAIN" } }, "btnSearch");
			GridState items = (GridState)Request().Show(m_Manager).Controls["gStockItems"];
			items.Post(new object[] { 2L, 3L }, new Dictionary<object, Dictionary<string, object>>());
			// The arguments are the rows chosen, or stock item keys 9, 2 and 3, followed by the
			// stock area and the manager's id. Key 9 has no stock item, so only P-100 and P-200
			// are expected.
			List<object> args = new List<object> { byRows ? (object)items.SelectedRows : new List<int> { 9, 2, 3 }, "MAIN", m_Manager };
			// A transfer opened on rows takes an extra false as its third argument, making [rows,
			// "MAIN", false, manager].
			if (byRows && action == "Transfer") args.Insert(2, false);
			ViewResult shown = Request().Show(Request().Open("Welririx.Inventory.Transactions.MaterialsManager" + action + "Applet", args.ToArray()).AppletId);
			Assert.True(shown.Result.IsSuccess, shown.Result.Description);
			Assert.Equal(new object[] { "P-100", "P-200" }, ((GridState)shown.Controls[grid]).Data.Cast<System.Data.DataRowView>().Select(r => r["gcPartNumber"]));
		}

		[Fact]
		public void BulkReserveReservesEachItem()
		{
			string reserve = Action("btnReserve", "gStockItems", 2L, 3L);
			Edit(reserve, "gReserve", 1, "gcReservedQty=1");
			Edit(reserve, "gReserve", 2, "gcReservedQty=1");
			ViewResult saved = Save(reserve, "MaterialsManagerSaveReserve");
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", saved.View.Url);
			Assert.Equal(new object[] { "RES 1.0 2 5", "RES 1.0 3 5" }, TestDatabase.Sql("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || WONO FROM INVENTORY.PRTTRNV WHERE TRNNO > 1 ORDER BY TRNNO").Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
			// Each item reserves 1, so the QTYRSV total over all stock items is 2.
			Assert.Equal(2.0, Scalar("SELECT SUM(QTYRSV) FROM INVENTORY.PRTSTK"));
			AssertFinished(reserve);
		}

		[Fact]
		public void BulkReserveListsTheUnitOfSaleOfEachItemsPart()
		{
			// UOSKEY is set equal to PRTKEY, so part 2 (P-100) gets unit 2, EA, and part 3 (P-200)
			// gets unit 3, BOX.
			TestDatabase.Sql("INSERT INTO PRTUOM (UOMKEY, UOMCODE) VALUES (2, 'EA'), (3, 'BOX'); UPDATE PRTCAT SET UOSKEY = PRTKEY;");
			GridState rows = (GridState)Request().Show(Action("btnReserve", "gStockItems", 2L, 3L)).Controls["gReserve"];
			Assert.Equal(new object[] { "EA", "BOX" }, rows.Data.Cast<System.Data.DataRowView>().Select(r => r["gcUOS"]));
		}

		[Theory]
		[InlineData("btnIssue", "gIssue", "gcIssueQty=20", "gcIssueQty", "There is not enough quantity available.")]
		[InlineData("btnIssue", "gIssue", "gcIssueQty=-1", "gcIssueQty", "The quantity to issue may not be negative.")]
		[InlineData("btnReserve", "gReserve", "gcReservedQty=11", "gcReservedQty", "There is not enough quantity available.")]
		[InlineData("btnReserve", "gReserve", "gcReservedQty=0", "gcReservedQty", "The quantity to reserve must be at least 1.")]
		[InlineData("btnTransfer", "gTransfer", "gcTransferQty=11;gcDestLocation=B1", "gcTransferQty", "The quantity to transfer is more than the quantity available.")]
		[InlineData("btnTransfer", "gTransfer", "gcTransferQty=3;gcDestLocation=C9", "gcDestLocation", "The part is not stocked at this location of the destination stock area.")]
		[InlineData("btnReceipt", "gReceipt", "gcReceiptQty=-1;gcUnitCost=1", "gcReceiptQty", "The quantity received may not be negative.")]
		[InlineData("btnReceipt", "gReceipt", "gcReceiptQty=1;gcUnitCost=-1", "gcUnitCost", "The unit cost may not be negative.")]
		public void ARowRefusedShowsWhyAtItsCellAndSavesNothing(string button, string grid, string cells, string column, string message)
		{
			// Stock item 4 puts P-100 at B1, so only C9 fails as a transfer destination.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (4, 2, 2, 3);");
			string applet = Action(button, "gStockItems", 2L);
			ViewResult edited = Edit(applet, grid, 1, cells);
			CmdSetValidationMsg shown = edited.Commands.OfType<CmdSetValidationMsg>().Single();
			Assert.Equal(grid + "!" + column, shown.ControlId);
			Assert.Equal(message, shown.Message);
			// A row refusal shows only at its cell; no message box is raised.
			Assert.Empty(edited.Commands.OfType<CmdShowMessageBox>());
			// Save is pressed anyway, and no transaction may follow from the refused row.
			Save(applet, Saves[button]);
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}
	
		[Fact]
		public void FulfillingARequisitionLineByIssueCountsTheIssueOnTheLine()
		{
			TestDatabase.Sql("UPDATE PRTSTK SET PRIMARYLOC = 'Y' WHERE STKKEY = 2; INSERT INTO REQ (REQKEY, STKAREAKEY) VALUES (2, 2);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, STATUS) VALUES (2, 2, 1, 2, 4, 'A'), (3, 2, 2, 3, 1, 'I');");
			string issue = Action("btnIssueLines", "gRequisitionLines", 2);
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/IssueFulfillment.aspx", Request().Show(issue).View.Url);
			Edit(issue, "gIssue", 2, "gcIssueQty=3");
			ViewResult saved = Save(issue, "MaterialsManagerPreSaveIssue", "");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal(3.0, Scalar("SELECT QTYISS FROM INVENTORY.REQLN WHERE REQLNKEY = 2"));
			// The issue records REQLNKEY 2. The line's QTYISS shows 3 of its 4 issued.
			Assert.Equal("ISS 3.0 2 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || REQLNKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			AssertFinished(issue);
		}

		[Fact]
		public void FulfillingARequisitionLineByTransferMovesThePartsToItsStockArea()
		{
			// Stock area 3 (EAST) gets location E1 and a primary stock item 5 of P-100, and
			// requisition 2 is for that area.
			TestDatabase.Sql("UPDATE PRTSTK SET PRIMARYLOC = 'Y' WHERE STKKEY = 2; INSERT INTO PRTAREA (STKAREAKEY, STKAREA) VALUES (3, 'EAST');"
				+ "INSERT INTO PRTLOC (STKLOCKEY, STKLOC, STKAREAKEY) VALUES (4, 'E1', 3); INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, PRIMARYLOC) VALUES (5, 2, 3, 4, 'Y');"
				+ "INSERT INTO REQ (REQKEY, STKAREAKEY) VALUES (2, 3); INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, STATUS) VALUES (2, 2, 1, 2, 4, 'A');");
			string transfer = Action("btnTransferLines", "gRequisitionLines", 2);
			Edit(transfer, "gTransfer", 2, "gcTransferQty=3");
			Assert.True(Save(transfer, "MaterialsManagerPreSaveTransfer", "").Result.IsSuccess);
			// 3 of the 4 requested move from stock item 2 (10 → 7) to stock item 5 in EAST.
			Assert.Equal("7.0 3.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY IN (2, 5) ORDER BY STKKEY)"));
			AssertFinished(transfer);
		}

		[Fact]
		public void FulfillingRequisitionLinesByTransferWithALineRefusedMovesNothingAndSaysWhy()
		{
			TestDatabase.Sql("UPDATE PRTSTK SET PRIMARYLOC = 'Y'; INSERT INTO PRTAREA (STKAREAKEY, STKAREA) VALUES (3, 'EAST'); INSERT INTO PRTLOC (STKLOCKEY, STKLOC, STKAREAKEY) VALUES (4, 'E1', 3);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, PRIMARYLOC) VALUES (5, 2, 3, 4, 'Y'), (6, 3, 3, 4, 'Y'); INSERT INTO REQ (REQKEY, STKAREAKEY) VALUES (2, 3);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, STATUS) VALUES (2, 2, 1, 2, 4, 'A'), (3, 2, 2, 3, 1, 'A');");
			string transfer = Action("btnTransferLines", "gRequisitionLines", 2, 3);
			Edit(transfer, "gTransfer", 2, "gcTransferQty=3");
			Edit(transfer, "gTransfer", 3, "gcTransferQty=1");
			// As in the bulk transfer refusal, on hand drops to 2 after the rows were checked, so
			// the save refuses and moves neither line.
			TestDatabase.Sql("UPDATE PRTSTK SET QTYONHAND = 2 WHERE STKKEY = 2");
			Assert.Equal("Only 2 parts are available.", Save(transfer, "MaterialsManagerPreSaveTransfer", "").Commands.OfType<CmdShowMessageBox>().Single().Message);
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		[Theory]
		[InlineData("btnIssue", "gIssue", "gcIssueQty=1", "MaterialsManagerPreSaveIssue", "OpenIssueInfoviewer")]
		[InlineData("btnReserve", "gReserve", "gcReservedQty=1", "MaterialsManagerSaveReserve", "OpenReserveInfoviewer")]
		[InlineData("btnTransfer", "gTransfer", "gcTransferQty=1;gcDestLocation=B1", "MaterialsManagerPreSaveTransfer", "OpenTransferInfoviewer")]
		[InlineData("btnAdjust", "gAdjust", "gcQtyOnHand=5", "MaterialsManagerPreSaveAdjust", "OpenAdjustmentTransaction")]
		[InlineData("btnReceipt", "gReceipt", "gcReceiptQty=1;gcUnitCost=1", "MaterialsManagerPreSaveReceipt", "OpenReceiptInfoviewer")]
		public void AFinishPageLinkOpensTheViewerOnItsTransactionAndCloseComesBack(string button, string grid, string cells, string rule, string link)
		{
			string applet = Finish(button, grid, cells, rule);
			AssertFinished(applet);
			// the link "2" of the first transaction listed (label lbl35) posts its text
			ViewResult viewer = Request().Run(applet, link, new Dictionary<string, object> { { "lbl35", "2" } }, "lbl35");
			Assert.Equal("~/Inventory/Transactions/CommonViewer.aspx", viewer.View.Url);
			Assert.Equal(2, Request().Show(viewer.AppletId).Controls["ebTransactionNo"]);
			// Closing the viewer through NavigationBar1 returns to the finish page, not to the
			// manager.
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", Request().Run(viewer.AppletId, "DefaultCloseRule", null, "NavigationBar1").View.Url);
		}

		/// <summary>A bulk action of P-100 at MAIN (also at B1) saved with these cells: its finish page is next, not yet shown.</summary>
		string Finish(string button, string grid, string cells, string rule)
		{
			// Stock item 4 puts P-100 at B1, which the transfer case needs as its destination.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (4, 2, 2, 3);");
			string applet = Action(button, "gStockItems", 2L);
			Edit(applet, grid, 1, cells);
			Dictionary<string, object> header = Header();
			// The unit cost dropdown is posted for every action, as adjust posts it. The save's
			// result is not checked here.
			header["ddbUnitCost"] = "AVC";
			Request().Run(applet, rule, header, "btnSave");
			return applet;
		}

		/// <summary>Opens the menu's page of the type and saves it as its Save button posts: 1 of P-100 at MAIN/A1 to work order 5, these values ("box=value;...") changed.</summary>
		ViewResult SaveFromMenu(string type, string rule, string values)
		{
			// Posts every box the menu pages send, with defaults: ebIssTransNumber 2 and
			// ebDirTransNumber 3 point to the issue and the direct shipment that a test saves
			// first.
			Dictionary<string, object> posted = new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", "P-100" },
				{ "ebQuantity", "1" }, { "ebUnitCost", "4" }, { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" }, { "ebRequisition", "" },
				{ "ebRequisitionLineItem", "" }, { "ebVendor", "" }, { "ebVendorCatalog", "" }, { "ebPurchaseOrder", "" }, { "ebPOLineItem", "" }, { "ebPODelivery", "" },
				{ "ebPackingSlipNumber", "" }, { "ebIssTransNumber", "2" }, { "ebDirTransNumber", "3" }, { "cbReopenPO", false }, { "ebRMANumber", "RMA-7" },
				{ "ebReason", "" }, { "ebReopenPO", "" }, { "ebDate", "" } };
			// Each "box=value" pair replaces one default. "ebDirTransNumber=" posts an empty
			// string, and a box not in the defaults is added.
			foreach (string value in values.Split(';')) posted[value.Split('=')[0]] = value.Split('=')[1];
			return Request().Run(Open(type), rule, posted, "btnSave");
		}

		/// <summary>A save refused shows why once (its business operation's reason where the page's code shows none) and saves nothing; issue 2 and direct shipment 3 of P-100 are there to return.</summary>
		[Theory]
		[InlineData("RFI", "PreSaveReturnFromIssue", "ebQuantity=0", "The quantity to return must be greater than zero.")]
		[InlineData("RTV", "PreSaveReturnToVendor", "ebQuantity=0", "The quantity to return must be greater than zero.")]
		[InlineData("RFD", "PreSaveReturnFromDirectShipment", "ebQuantity=0", "The quantity to return must be greater than zero.")]
		[InlineData("RFD", "PreSaveReturnFromDirectShipment", "ebDirTransNumber=", "Choose the direct shipment returned.")]
		[InlineData("RFD", "PreSaveReturnFromDirectShipment", "ebDirTransNumber=2", "Choose the direct shipment returned.")]
		[InlineData("btnDirectShipmentLines", "MaterialsManagerPreSaveDirectShipment", "gcUnitCost=0", "Unit cost or packing slip number must be entered.")]
		[InlineData("REC", "PreSaveReceipt", "ebPartNumber=S-1;ebQuantity=2", "Serial number A1 is active.")]
		[InlineData("ISS", "PreSaveIssue", "ebPartNumber=", "This part is not stocked at the stock area and location given.")]
		public void ARefusedSaveShowsWhyOnceAndSavesNothing(string job, string rule, string values, string message)
		{
			// S-1 with nothing on hand lets a receipt type serials. Requisition 2 has a direct
			// shipment line of P-100 for work order 5.
			Serialized();
			GrantAllStockAreas();
			TestDatabase.Sql("UPDATE PRTSTK SET PRIMARYLOC = 'Y'; INSERT INTO REQ (REQKEY, STKAREAKEY, WONO) VALUES (2, 2, 5);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, REQTYPE, STATUS) VALUES (2, 2, 1, 2, 1, 3, 'A');");
			// The issue and the direct shipment saved here become transactions 2 and 3, which the
			// return cases name.
			Assert.True(SaveFromMenu("ISS", "PreSaveIssue", "ebQuantity=1").Result.IsSuccess);
			Assert.True(SaveFromMenu("DIR", "PreSaveDirectShipment", "ebQuantity=1").Result.IsSuccess);
			ViewResult saved;
			if (job.StartsWith("btn"))
			{
				string shipment = Action(job, "gRequisitionLines", 2);
				Edit(shipment, "gDirectShipment", 1, values);
				saved = Save(shipment, rule, "");
			}
			else
			{
				saved = SaveFromMenu(job, rule, values);
			}
			// A receipt of S-1 stops at the entry page, so A1 is typed for both parts; A1 is
			// already in stock.
			if (saved.View.Url.EndsWith("SerializedPart.aspx")) saved = Track(saved, "A1", "A1");
			// Collects every message box and validation message and requires exactly one: the
			// reason shown once.
			Assert.Equal(new[] { message }, saved.Commands.Select(c => c is CmdShowMessageBox ? ((CmdShowMessageBox)c).Message : c is CmdSetValidationMsg ? ((CmdSetValidationMsg)c).Message : null).Where(m => m != null));
			// The count stays at the 2 transactions saved above, so the refused save added none.
			Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		/// <summary>The finish page of a bulk issue served as ASP.NET serves it: its link, as it renders and as the browser posts it, opens the viewer on transaction 2.</summary>
		[Fact]
		public void AFinishPageLinkPostedToThePageOpensTheViewerOnItsTransaction()
		{
			string applet = Finish("btnIssue", "gIssue", "gcIssueQty=1", "MaterialsManagerPreSaveIssue");
			// The GET renders lbl35 as a postback whose argument is the rule and the transaction
			// number joined by '$'.
			Assert.Contains("__doPostBack('lbl35','OpenIssueInfoviewer$2')", Serve(applet, null));
			// The POST carries the same target and argument URL-encoded, with '$' as %24.
			string viewer = Serve(applet, "__EVENTTARGET=lbl35&__EVENTARGUMENT=OpenIssueInfoviewer%242");
			// The page answers with a redirect to the viewer page, whose aid is the newest applet
			// on the request stack.
			Assert.Equal("/Inventory/Transactions/CommonViewer.aspx?aid=" + HttpUtility.UrlEncode(Request().Stack.Last().AppletId), viewer);
			Assert.Equal(2, Request().Show(Request().Stack.Last().AppletId).Controls["ebTransactionNo"]);
		}

		/// <summary>A GET (form null) or a POST of the form to the finish page, served in the session by the page class FinishTransaction.aspx compiles to; where it redirects, else what it renders.</summary>
		string Serve(string applet, string form)
		{
			StringWriter output = new StringWriter();
			// The applet id travels in the aid query string, as a browser asks for the page.
			HttpContext context = new HttpContext(new WorkerRequest("aid=" + HttpUtility.UrlEncode(applet), form, output));
			SessionStateItemCollection session = new SessionStateItemCollection();
			// The page finds its applets through the session's "wx" item, so the test's own
			// session is placed there.
			session["wx"] = Request().Session;
			// Session id "s", a 20-minute timeout, cookie mode, in-process state, not new and not
			// read-only.
			SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", session, null, 20, false, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			// an application at "/" (Mono's System.Web reads it from the domain's data to find its configuration)
			AppDomain.CurrentDomain.SetData(".appVPath", "/");
			// HttpContext.Current is set for code that reads the current context instead of the
			// one passed in.
			HttpContext.Current = context;
			try
			{
				new FinishPage().ProcessRequest(context);
				context.Response.Flush();
				// A redirect is answered with its location. Otherwise the rendered page text is
				// written to the StringWriter.
				return context.Response.RedirectLocation ?? output.ToString();
			}
			finally
			{
				// The domain data and the current context are reset even when the page throws, so
				// later tests start without them.
				AppDomain.CurrentDomain.SetData(".appVPath", null);
				HttpContext.Current = null;
			}
		}

		/// <summary>The page class ASP.NET compiles FinishTransaction.aspx to: its controls in its form.</summary>
		class FinishPage : Page
		{
			protected override void FrameworkInitialize()
			{
				// The markup's controls are placed inside a server-side form, which ASP.NET needs
				// before it renders postback links.
				Controls.Add(new System.Web.UI.HtmlControls.HtmlForm { ID = "form1" });
				// Each root control of FinishTransaction.aspx's markup is created and added to the
				// form, in markup order.
				foreach (MarkupControl control in ViewMarkup.Roots("~/Inventory/Transactions/MaterialsManager/FinishTransaction.aspx")) Controls[0].Controls.Add(control.Create());
			}
		}

		/// <summary>A browser's request for the finish page at "/" (its file the whole path, mapped into web/).</summary>
		class WorkerRequest : SimpleWorkerRequest
		{
			/// <summary>
			/// The form body posted, URL-encoded, or null for a GET.
			/// </summary>
			readonly string m_Form;

			/// <summary>
			/// The application is at "/", with its files under the web folder of the test root, and
			/// the request is for the finish page.
			/// </summary>
			public WorkerRequest(string query, string form, TextWriter output) : base("/", Path.Combine(TestDatabase.Root, "web"), "Inventory/Transactions/MaterialsManager/FinishTransaction.aspx", query, output)
			{
				m_Form = form;
			}

			/// <summary>
			/// The file path is the whole URI path, so the page sees its own virtual path.
			/// </summary>
			public override string GetFilePath() { return GetUriPath(); }
			/// <summary>
			/// Virtual paths map into the web folder after their leading '/' is trimmed.
			/// </summary>
			public override string MapPath(string path) { return Path.Combine(TestDatabase.Root, "web", path.TrimStart('/')); }
			public override string GetHttpVerbName() { return m_Form == null ? "GET" : "POST"; }
			/// <summary>
			/// Content-Length is the string length, which equals the byte count only because the
			/// form is ASCII. A GET sends no headers.
			/// </summary>
			public override string GetKnownRequestHeader(int index) { return m_Form == null ? null : index == HeaderContentType ? "application/x-www-form-urlencoded" : index == HeaderContentLength ? m_Form.Length.ToString() : null; }
			/// <summary>
			/// The body is sent as ASCII bytes, which URL-encoded forms stay within.
			/// </summary>
			public override byte[] GetPreloadedEntityBody() { return m_Form == null ? null : Encoding.ASCII.GetBytes(m_Form); }
		}
	}
}
