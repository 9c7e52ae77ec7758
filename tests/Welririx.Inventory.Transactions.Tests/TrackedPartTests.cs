/*
 * Runs serial- and lot-tracked transactions end to end. A transaction page is saved with posted
 * fields, the tracking popup it opens is filled in or chosen from, and the lot tables are read
 * back with SQL. Save posts every field any transaction page uses, Rows builds the entry popup's
 * numbered boxes, and Choose selects existing serials or lots in a grid. The SerializedPart and
 * LotTrackedPart pages take new numbers. Their Popup pages choose from numbers in stock or on the
 * transaction being returned.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>Serialized S-1 (bucket 4) and lot-tracked L-1 (bucket 5) at MAIN/A1, none on hand: received with their numbers, issued by choosing them.</summary>
	public class TrackedPartTests : MenuTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so the two parts and their empty buckets are
		/// added before every case. Stock area key 2 is MAIN and location key 2 is A1.
		/// </summary>
		public TrackedPartTests()
		{
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, SERIALIZED, LOTTRACKED) VALUES (4, 'S-1', 1, 0), (5, 'L-1', 0, 1);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (4, 4, 2, 2), (5, 5, 2, 2);");
		}

		/// <summary>Saves a transaction page of the type for part and quantity (on hand, for ADJ) at MAIN/A1, to MAIN/B1 (TFR), of issue 2 (RFI), as its Save button posts;
		/// returns the popup it opens.</summary>
		ViewResult Save(string type, string rule, string part, string quantity)
		{
			// One dictionary serves every type. The quantity goes into both ebQuantity and
			// ebQtyOnHand, so for an adjustment it is the new count on hand, not a change.
			string applet = Open(type);
			return Request().Run(applet, rule, new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", part },
				{ "ebQuantity", quantity }, { "ebQtyOnHand", quantity }, { "ebAdjustmentQty", "" }, { "ebReason", "" },
				{ "ebDestStockArea", "MAIN" }, { "ebDestLocationName", "B1" }, { "ebIssTransNumber", "2" }, { "ebRMANumber", "" }, { "ebUnitCost", "2.00" }, { "ebWorkOrderNumber", "" }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" },
				{ "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebVendor", "" }, { "ebVendorCatalog", "" }, { "ebPackingSlipNumber", "" }, { "ebDate", "" } }, "btnSave");
		}

		/// <summary>The receipt popup's boxes as its page posts them: "a|b|..." per row, blank expiry dates.</summary>
		static Dictionary<string, object> Rows(string boxes, params string[] rows)
		{
			Dictionary<string, object> posted = new Dictionary<string, object>();
			for (int i = 0; i < rows.Length; i++)
			{
				string[] values = rows[i].Split('|');
				// Values pair up with box names by position. Rows("LotNum|Qty", "L100|5", "")
				// posts row0_LotNum=L100 and row0_Qty=5. For the blank row it posts
				// row1_LotNum="", since splitting an empty string gives one empty value.
				for (int box = 0; box < values.Length; box++) posted["row" + i + "_" + boxes.Split('|')[box]] = values[box];
				// Every row, blank or not, posts a default expiry date.
				posted["row" + i + "_ExpDate"] = NullDefault.DateTimeDefault;
			}
			return posted;
		}

		/// <summary>Shows the issue-side popup and closes it with the rows whose first cells are chosen (and their quantities used typed in).</summary>
		ViewResult Choose(string popup, params string[] chosen)
		{
			GridState grid = (GridState)Request().Show(popup).Controls["gdSearch"];
			Dictionary<object, Dictionary<string, object>> used = new Dictionary<object, Dictionary<string, object>>();
			List<object> keys = new List<object>();
			// Column 1 holds the shown serial or lot number, and column 0 the row key the grid
			// posts back. Chosen entries that match no row are ignored.
			foreach (System.Data.DataRowView row in grid.Data)
			{
				string pick = chosen.FirstOrDefault(c => c.Split('=')[0] == (string)row[1]);
				if (pick == null) continue;
				keys.Add(row[0]);
				// "L100=2" selects lot L100 and types 2 into its quantity-used cell; a bare "A2"
				// only selects.
				if (pick.Contains("=")) used[row[0]] = new Dictionary<string, object> { { "gcQtyUsed", pick.Split('=')[1] } };
			}
			// Quantities go in their own post through OnQuantityUpdate. Then the selection is
			// posted again, with no edits, for OnSelect.
			if (used.Count > 0)
			{
				grid.Post(keys, used);
				Request().Run(popup, "OnQuantityUpdate", new Dictionary<string, object> { { "gdSearch", grid } }, "gdSearch");
			}
			grid.Post(keys, new Dictionary<object, Dictionary<string, object>>());
			return Request().Run(popup, "OnSelect", new Dictionary<string, object> { { "gdSearch", grid } }, "btnSelect");
		}

		[Fact]
		public void SerialNumbersEnteredOnReceiptAreChosenOnIssue()
		{
			ViewResult popup = Save("REC", "PreSaveReceipt", "S-1", "2");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPart.aspx", popup.View.Url);
			Assert.True(Request().Show(popup.AppletId).Result.IsSuccess);
			// Two serial numbers are given for the quantity of 2, one per box.
			ViewResult received = Request().Run(popup.AppletId, "OnSave", Rows("Serial", "A1", "A2"), "btnSave");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", received.View.Url);
			// Each serial number gets its own lot-stock row holding exactly 1.
			Assert.Equal("A1 A2", Scalar("SELECT GROUP_CONCAT(L.SERNO, ' ') FROM INVENTORY.PRTLTSK S JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = S.STKLOTKEY WHERE S.STKKEY = 4 AND S.QTY = 1"));
			Assert.Equal(2.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 4"));

			popup = Save("ISS", "PreSaveIssue", "S-1", "1");
			// A tracked issue opens the choosing popup instead of saving at once.
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPartPopup.aspx", popup.View.Url);
			ViewResult issued = Choose(popup.AppletId, "A2");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", issued.View.Url);
			// Only the serial number left unchosen still has stock.
			Assert.Equal("A1", Scalar("SELECT GROUP_CONCAT(L.SERNO, ' ') FROM INVENTORY.PRTLTSK S JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = S.STKLOTKEY WHERE S.STKKEY = 4 AND S.QTY > 0"));
			// The issue's lot transaction row records the chosen serial number leaving, as -1.
			Assert.Equal("A2 -1.0", Scalar("SELECT L.SERNO || ' ' || T.QTY FROM INVENTORY.PRTLTTN T JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = T.STKLOTKEY JOIN INVENTORY.PRTTRNV V ON V.TRNNO = T.TRNNO WHERE V.TRNTYPE = 'ISS'"));
		}

		[Fact]
		public void LotEnteredOnReceiptIsChosenOnIssue()
		{
			ViewResult popup = Save("REC", "PreSaveReceipt", "L-1", "5");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/LotTrackedPart.aspx", popup.View.Url);
			// All 5 go to lot L100; the other four rows are posted blank.
			Request().Run(popup.AppletId, "OnSave", Rows("LotNum|Qty", "L100|5", "", "", "", ""), "btnSave");

			popup = Save("ISS", "PreSaveIssue", "L-1", "2");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/LotTrackedPartPopup.aspx", popup.View.Url);
			ViewResult issued = Choose(popup.AppletId, "L100=2");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", issued.View.Url);
			// The lot keeps 5 - 2 = 3, and the bucket's on hand matches it.
			Assert.Equal(3.0, Scalar("SELECT S.QTY FROM INVENTORY.PRTLTSK S JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = S.STKLOTKEY WHERE L.LOTNO = 'L100' AND S.STKKEY = 5"));
			Assert.Equal(3.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 5"));
		}

		[Fact]
		public void TransferMovesTheSerialNumberChosenToTheDestination()
		{
			// Bucket 6 is S-1 at MAIN/B1 (location key 3) and is empty. Bucket 4 holds serial A1,
			// with 1 on hand.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (6, 4, 2, 3); UPDATE PRTSTK SET QTYONHAND = 1 WHERE STKKEY = 4;"
				+ "INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO) VALUES (2, 4, 'A1'); INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (2, 4, 2, 1);");
			ViewResult popup = Save("TFR", "PreSaveTransfer", "S-1", "1");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", Choose(popup.AppletId, "A1").View.Url);
			// The source lot-stock row is kept at 0. A new row for the same lot holds 1 at the
			// destination bucket.
			Assert.Equal("4 0.0 6 1.0", Scalar("SELECT GROUP_CONCAT(STKKEY || ' ' || QTY, ' ') FROM INVENTORY.PRTLTSK WHERE STKLOTKEY = 2"));
			Assert.Equal(1.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 6"));
		}

		[Fact]
		public void NegativeAdjustmentTakesFromTheLotChosen()
		{
			// Lot L100 holds all 5 on hand in bucket 5.
			TestDatabase.Sql("UPDATE PRTSTK SET QTYONHAND = 5 WHERE STKKEY = 5;"
				+ "INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, LOTNO) VALUES (2, 5, 'L100'); INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (2, 5, 2, 5);");
			ViewResult popup = Save("ADJ", "PreSaveAdjustment", "L-1", "1");
			// Adjusting on hand from 5 to 1 takes 4, all from L100, which leaves 1 in the lot.
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", Choose(popup.AppletId, "L100=4").View.Url);
			Assert.Equal(1.0, Scalar("SELECT QTY FROM INVENTORY.PRTLTSK WHERE LTSKKEY = 2"));
			Assert.Equal(1.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 5"));
		}

		[Fact]
		public void ReturnFromIssuePutsTheSerialNumberChosenBackInStock()
		{
			// Transaction 2 is an issue of A1 already made: its lot-stock row is at 0 and its lot
			// transaction row at -1.
			TestDatabase.Sql("INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY) VALUES (2, 'ISS', 4, 2, 4, 1);"
				+ "INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO) VALUES (2, 4, 'A1'); INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (2, 4, 2, 0);"
				+ "INSERT INTO PRTLTTN (LTTNKEY, TRNNO, STKKEY, STKLOTKEY, QTY) VALUES (2, 2, 4, 2, -1);");
			ViewResult popup = Save("RFI", "PreSaveReturnFromIssue", "S-1", "1");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", Choose(popup.AppletId, "A1").View.Url);
			// The return puts 1 back on A1's lot-stock row and counts it as returned on the
			// issue's lot transaction row.
			Assert.Equal(1.0, Scalar("SELECT QTY FROM INVENTORY.PRTLTSK WHERE LTSKKEY = 2"));
			Assert.Equal(1.0, Scalar("SELECT QTYRETURN FROM INVENTORY.PRTLTTN WHERE LTTNKEY = 2"));
		}

		/// <summary>Issue or direct shipment 2 took 3 of L-1 untracked: its return's popup converts them, and more lots than that are refused with a message.</summary>
		[Theory]
		[InlineData("RFI", "PreSaveReturnFromIssue", "ISS")]
		[InlineData("RFD", "PreSaveReturnFromDirectShipment", "DIR")]
		public void ConvertingMorePartsThanWereTakenUntrackedIsRefused(string type, string rule, string taken)
		{
			// Transaction 2 took 3 of L-1 with no lot transaction rows, so all 3 are untracked.
			// Its type comes from the theory's data.
			TestDatabase.Sql("INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY, NUMRECVD, WONO) VALUES (2, '" + taken + "', 5, 2, 5, 3, 3, 5);");
			// Both ebIssTransNumber and ebDirTransNumber are posted, so one dictionary serves both
			// return pages.
			ViewResult popup = Request().Run(Open(type), rule, new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", "L-1" },
				{ "ebIssTransNumber", "2" }, { "ebDirTransNumber", "2" }, { "ebQuantity", "1" }, { "cbReopenPO", false }, { "ebRMANumber", "" }, { "ebDate", "" } }, "btnSave");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/LotTrackedPartPopup.aspx", popup.View.Url);
			Request().Show(popup.AppletId);
			// The convert link opens a lot entry page of its own, which takes the OnSave below.
			string lots = Request().Run(popup.AppletId, "ConvertParts", new Dictionary<string, object>(), "lblConvert").AppletId;
			Request().Show(lots);
			// A lot of 5 is more than the 3 untracked parts, so the save is refused with a message
			// box.
			ViewResult converted = Request().Run(lots, "OnSave", Rows("LotNum|Qty", "L100|5", "", ""), "btnSave");
			Assert.Equal("More tracked parts were given than there are untracked parts.", converted.Commands.OfType<CmdShowMessageBox>().Single().Message);
			// No lot transaction row is written when the conversion is refused.
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTLTTN"));
		}

		[Fact]
		public void ReturnToVendorTakesTheSerialNumberChosen()
		{
			TestDatabase.Sql("UPDATE PRTSTK SET QTYONHAND = 1 WHERE STKKEY = 4;"
				+ "INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO) VALUES (2, 4, 'A1'); INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (2, 4, 2, 1);");
			ViewResult popup = Save("RTV", "PreSaveReturnToVendor", "S-1", "1");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", Choose(popup.AppletId, "A1").View.Url);
			// Returning A1 to the vendor leaves its lot-stock row at 0 and records -1 against the
			// return-to-vendor transaction.
			Assert.Equal(0.0, Scalar("SELECT QTY FROM INVENTORY.PRTLTSK WHERE LTSKKEY = 2"));
			Assert.Equal("RTV -1.0", Scalar("SELECT V.TRNTYPE || ' ' || T.QTY FROM INVENTORY.PRTLTTN T JOIN INVENTORY.PRTTRNV V ON V.TRNNO = T.TRNNO"));
		}

		[Fact]
		public void AssembledKitGetsTheSerialNumberEntered()
		{
			// K-1 is a serialized kit (part 6) made of 2 P-100 (part 2) per kit, with an empty
			// bucket 6 at MAIN/A1.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, SERIALIZED) VALUES (6, 'K-1', 1); INSERT INTO PRTSUB (KITKEY, PRTKEY, SUBPRTKEY, QTYPERKIT) VALUES (2, 6, 2, 2);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (6, 6, 2, 2);");
			string kit = Open("ASS");
			Request().Run(kit, "OpenNextPage", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", "K-1" },
				{ "ebQuantity", "1" }, { "ebDate", "" }, { "ebEmployee", "" } }, "btnNext");
			Request().Show(kit);
			ViewResult popup = Request().Run(kit, "PreSaveAssembleTran", new Dictionary<string, object>(), "button1");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPart.aspx", popup.View.Url);
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", Request().Run(popup.AppletId, "OnSave", Rows("Serial", "K1"), "btnSave").View.Url);
			// The kit's serial number K1 is stocked with 1 in bucket 6.
			Assert.Equal("K1 1.0", Scalar("SELECT L.SERNO || ' ' || S.QTY FROM INVENTORY.PRTLTSK S JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = S.STKLOTKEY WHERE S.STKKEY = 6 AND S.STKLOTKEY > 1"));
			// Assembling one kit uses 2 of P-100, so bucket 2 falls from 10 to 8.
			Assert.Equal(8.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
		}

		[Fact]
		public void DirectShipmentGetsTheSerialNumbersEnteredAndItsReturnTheOneChosen()
		{
			string dir = Open("DIR");
			// No location is posted for a direct shipment; the parts go to work order 5.
			ViewResult popup = Request().Run(dir, "PreSaveDirectShipment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "S-1" },
				{ "ebQuantity", "2" }, { "ebUnitCost", "4.00" }, { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" },
				{ "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebVendor", "" }, { "ebVendorCatalog", "" }, { "ebPurchaseOrder", "" },
				{ "ebPOLineItem", "" }, { "ebPODelivery", "" }, { "ebPackingSlipNumber", "" }, { "ebDate", "" } }, "btnSave");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPart.aspx", popup.View.Url);
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", Request().Run(popup.AppletId, "OnSave", Rows("Serial", "D1", "D2"), "btnSave").View.Url);
			// The shipment, transaction 2, records each serial number entered with +1.
			Assert.Equal("D1 1.0 D2 1.0", Scalar("SELECT GROUP_CONCAT(L.SERNO || ' ' || T.QTY, ' ') FROM INVENTORY.PRTLTTN T JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = T.STKLOTKEY WHERE T.TRNNO = 2"));

			popup = Request().Run(Open("RFD"), "PreSaveReturnFromDirectShipment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "S-1" },
				{ "ebDirTransNumber", "2" }, { "ebQuantity", "1" }, { "cbReopenPO", false }, { "ebRMANumber", "" }, { "ebDate", "" } }, "btnSave");
			Assert.Equal("~/Inventory/Transactions/SerializedLotTracked/SerializedPartPopup.aspx", popup.View.Url);
			// Returning 1 of the shipment opens the choosing popup, where D2 is picked from the
			// serial numbers it shipped.
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", Choose(popup.AppletId, "D2").View.Url);
			// The return, transaction 3, records D2 with -1.
			Assert.Equal("D2 -1.0", Scalar("SELECT L.SERNO || ' ' || T.QTY FROM INVENTORY.PRTLTTN T JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = T.STKLOTKEY WHERE T.TRNNO = 3"));
			// The shipment's own lot row for D2 counts 1 returned, and so does the shipment's
			// transaction row.
			Assert.Equal("D2 1.0 1.0", Scalar("SELECT L.SERNO || ' ' || T.QTYRETURN || ' ' || V.QTYRET FROM INVENTORY.PRTLTTN T JOIN INVENTORY.PRTLOT L ON L.STKLOTKEY = T.STKLOTKEY"
				+ " JOIN INVENTORY.PRTTRNV V ON V.TRNNO = T.TRNNO WHERE T.TRNNO = 2 AND T.QTYRETURN > 0"));
		}

		[Fact]
		public void SerialNumberInStockIsRefusedOnReceipt()
		{
			// Serial number A1 is already in stock, with 1 in bucket 4.
			TestDatabase.Sql("INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO) VALUES (2, 4, 'A1'); INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (2, 4, 2, 1);");
			ViewResult popup = Save("REC", "PreSaveReceipt", "S-1", "1");
			// Validation runs as the box is filled, before any save.
			ViewResult typed = Request().Run(popup.AppletId, "OnValidateSerialNumber", Rows("Serial", "A1"), "row0_Serial");
			Assert.Equal("Serial Number: A1 is Active", typed.Commands.OfType<CmdShowMessageBox>().Single().Message);
			// The refused serial number is cleared from its box.
			Assert.Equal("", Request().Show(popup.AppletId).Controls["row0_Serial"]);
		}

		[Fact]
		public void LotQuantitiesNotTheQuantityReceivedAreRefused()
		{
			ViewResult popup = Save("REC", "PreSaveReceipt", "L-1", "5");
			// Lots totalling 3 against a receipt of 5 are refused.
			ViewResult saved = Request().Run(popup.AppletId, "OnSave", Rows("LotNum|Qty", "L100|3", "", "", "", ""), "btnSave");
			Assert.Equal("The quantity of tracked parts chosen does not match the transaction quantity.", saved.Commands.OfType<CmdShowMessageBox>().Single().Message);
			// Nothing is saved beyond transaction 1, and the bucket stays empty.
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
			Assert.Equal(0.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 5"));
		}

		[Theory]
		[InlineData("REC", "PreSaveReceipt", "S-1", "Yes", "X9")]
		[InlineData("REC", "PreSaveReceipt", "S-1", "No", "")]
		[InlineData("ADJ", "PreSaveAdjustment", "SL-1", "No", "")]
		public void SerialNumberOfAnotherPartIsClearedOnNo(string type, string rule, string part, string button, string serial)
		{
			// SL-1 (part 6) is both serialized and lot-tracked, with an empty bucket 6. X9 is a
			// serial number of L-1 (part 5), a different part.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, SERIALIZED, LOTTRACKED) VALUES (6, 'SL-1', 1, 1); INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (6, 6, 2, 2);"
				+ "INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO) VALUES (2, 5, 'X9');");
			// For REC, a receipt of 1 opens the entry popup. For ADJ, a count of 1 over an empty
			// bucket is an increase, which opens the entry popup too.
			ViewResult popup = Save(type, rule, part, "1");
			ViewResult typed = Request().Run(popup.AppletId, "OnValidateSerialNumber", Rows("Serial", "X9"), "row0_Serial");
			Assert.Equal("Duplicate part with the same serial number found, do you want to continue", typed.Commands.OfType<CmdShowMessageBox>().Single().Message);
			// After the answer, Yes leaves X9 in the box and No empties it.
			Answer(typed, button);
			Assert.Equal(serial, Request().Show(popup.AppletId).Controls["row0_Serial"]);
		}
	}
}
