/*
 * Drives the transfer page from the menu and checks both stock buckets and the transaction row it
 * writes. Save opens a new transfer page on each call and posts P-100 from MAIN/A1 (bucket 2, 10
 * on hand at 2.5) to a chosen destination. The page's id comes back through the out parameter, so
 * later rules and the shown page can be checked on it. The cases cover a plain move, too little
 * stock, refused destinations, and a part that differs from the requisition line. When stock is
 * short, the tests either move what is there or take it from another location.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The transfer job from the menu: TransactionsApplet "TFR" over the real web/ views, one AppletHost per request.</summary>
	public class TransferTests : MenuTests
	{
		/// <summary>Opens the transfer page from the menu's link and saves it with these values, as the Save button posts them.</summary>
		ViewResult Save(out string transfer, string quantity, string destinationLocation, string destinationArea = "MAIN")
		{
			transfer = Open("TFR");
			return Request().Run(transfer, "PreSaveTransfer", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", quantity }, { "ebDestStockArea", destinationArea }, { "ebDestLocationName", destinationLocation },
				{ "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebDate", "" } }, "btnSave");
		}

		[Fact]
		public void TransferMovesTheQuantityToTheDestinationAtTheSourceCost()
		{
			// Bucket 4 is P-100 at MAIN/B1 (location key 3) and is empty, ready to receive the
			// transfer.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 2, 2, 3, 0);");
			string transfer;
			ViewResult saved = Save(out transfer, "4", "B1");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// 10 - 4 leaves 6 at the source. The destination takes 4 at the source's average of
			// 2.5.
			Assert.Equal("6.0 4.0 2.5", Scalar("SELECT S.QTYONHAND || ' ' || D.QTYONHAND || ' ' || D.AVGCOST FROM INVENTORY.PRTSTK S, INVENTORY.PRTSTK D WHERE S.STKKEY = 2 AND D.STKKEY = 4"));
			// The transaction row names both buckets (2 and 4), both locations (2 and 3) and the
			// source's cost.
			Assert.Equal("TFR 4.0 2 4 2 3 2.5", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || DSTSTKKEY || ' ' || STKLOCKEY || ' ' || STKLOCKEY1 || ' ' || UNITCST"
				+ " FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			AssertShown(transfer, "PostAddTransaction.aspx");
		}

		[Fact]
		public void TooLittleStockPromptsWithTheQuantityAvailableThenTransfersIt()
		{
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 2, 2, 3, 0);");
			string transfer;
			ViewResult saved = Save(out transfer, "20", "B1");
			// 20 is more than the 10 on hand, so the save shows the not-enough page instead of
			// saving.
			Assert.Equal("~/Inventory/Transactions/QtyNotEnoughTransfer.aspx", saved.View.Url);
			AssertShown(transfer, "QtyNotEnoughTransfer.aspx");

			// Transferring what is available moves all 10: the source goes to 0 and the
			// destination to 10.
			ViewResult transferred = Request().Run(transfer, "TransferAvailable", new Dictionary<string, object>(), "tbTransferAvailable");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", transferred.View.Url);
			Assert.Equal("0.0 10.0", Scalar("SELECT S.QTYONHAND || ' ' || D.QTYONHAND FROM INVENTORY.PRTSTK S, INVENTORY.PRTSTK D WHERE S.STKKEY = 2 AND D.STKKEY = 4"));
		}

		/// <summary>Refused, nothing moves: B1 (no bucket of the part), NONE (no such location of MAIN), NOPE (no such stock area; MAIN/B1 has a bucket).</summary>
		[Theory]
		[InlineData("MAIN", "B1", "This Part is not stored in this location")]
		[InlineData("MAIN", "NONE", "This part is not stocked at the stock area and location given.")]
		[InlineData("NOPE", "B1", "This part is not stocked at the stock area and location given.")]
		public void DestinationWhereThePartIsNotStockedIsRefused(string destinationArea, string destinationLocation, string message)
		{
			// Only the NOPE case adds a bucket at B1, so that refusal comes from the unknown stock
			// area, not from a missing bucket.
			if (destinationArea == "NOPE") TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 2, 2, 3, 0);");
			string transfer;
			ViewResult saved = Save(out transfer, "4", destinationLocation, destinationArea);
			// Each refusal puts its message on the part number box.
			CmdSetValidationMsg shown = saved.Commands.OfType<CmdSetValidationMsg>().Single();
			Assert.Equal("ebPartNumber", shown.ControlId);
			Assert.Equal(message, shown.Message);
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// No transaction is written beyond transaction 1.
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		[Theory]
		[InlineData("TFR", "PreSaveTransfer", "Yes", "TFR 3.0 2")]
		[InlineData("TFR", "PreSaveTransfer", "No", null)]
		[InlineData("RES", "SaveReserve", "Yes", "RES 3.0 2")]
		[InlineData("RES", "SaveReserve", "No", null)]
		public void PartNotOfTheRequisitionLineIsSavedAgainstItOnYes(string type, string rule, string button, string saved)
		{
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 2, 2, 3, 0); INSERT INTO REQ (REQKEY, STKAREAKEY, WONO) VALUES (2, 2, 5);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, REQTYPE, STATUS) VALUES (2, 2, 1, 3, 3, 2, 'A');");
			// The fields of the transfer page and the reserve page are posted together, so one
			// dictionary serves both.
			ViewResult prompt = Request().Run(Open(type), rule, new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", "P-100" },
				{ "ebQuantity", "3" }, { "ebDestStockArea", "MAIN" }, { "ebDestLocationName", "B1" }, { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" },
				{ "ebRequisition", "2" }, { "ebRequisitionLineItem", "1" }, { "ebDate", "" } }, "btnSave");
			Assert.Equal("The part is not the part of the requisition line item.", prompt.Commands.OfType<CmdShowMessageBox>().Single().Message);
			Answer(prompt, button);
			Assert.Equal(saved, TestDatabase.Sql("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || REQLNKEY FROM INVENTORY.PRTTRNV WHERE TRNNO > 1").Rows.Cast<System.Data.DataRow>().Select(r => r[0]).SingleOrDefault());
		}

		[Fact]
		public void TooLittleStockCanBeTransferredFromAnotherLocation()
		{
			// C1 (location key 4) is added to MAIN. P-100 has 20 at B1 (bucket 4) and none at C1
			// (bucket 5).
			TestDatabase.Sql("INSERT INTO PRTLOC (STKLOCKEY, STKLOC, STKAREAKEY) VALUES (4, 'C1', 2);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 2, 2, 3, 20), (5, 2, 2, 4, 0);");
			string transfer;
			// Asking for 12 from A1's 10 is too little stock, so the save offers the
			// other-location choice instead of saving.
			Save(out transfer, "12", "C1");
			string lookup = Request().Run(transfer, "TransferFromOther", new Dictionary<string, object>(), "tbTransferFromOther").AppletId;
			GridState grid = (GridState)Request().Show(lookup).Controls["gdSearch"];
			// The lookup lists every location of the part in MAIN with its quantity.
			Assert.Equal("A1 10;B1 20;C1 0", string.Join(";", grid.Data.Cast<System.Data.DataRowView>().Select(r => r["StockLocation"] + " " + r["Quantity"])));
			// Key 4, posted as a long, selects B1's row.
			grid.Post(new object[] { 4L }, new Dictionary<object, Dictionary<string, object>>());
			ViewResult transferred = Request().Run(lookup, "SelectRow", new Dictionary<string, object> { { "gdSearch", grid } }, "gdSearch");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", transferred.View.Url);
			// All 12 come from B1 (20 - 12 = 8) to C1, and A1 keeps its 10.
			Assert.Equal("10.0 8.0 12.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY IN (2, 4, 5) ORDER BY STKKEY)"));
		}
	}
}
