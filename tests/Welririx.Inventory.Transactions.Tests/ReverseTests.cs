/*
 * Drives the reverse pages opened from the menu through posted rules, then reads back the stock
 * and transaction rows they leave. Receive makes transaction 2 on the receipt page. Reverse posts
 * a reversal of a given number, with the reason Mistake. Every check reads stock bucket 2, which
 * holds P-100 at MAIN/A1 with 10 on hand at 2.5 before any transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The reverse jobs from the menu: TransactionsApplet "REVR" (a receipt made on the receipt page) and "REVA" (an adjustment made on the adjustment page).</summary>
	public class ReverseTests : MenuTests
	{
		/// <summary>Receives 4 of P-100 at MAIN/A1 for 4.00 on the receipt page: transaction 2 (10 -> 14 on hand, average 2.9286).</summary>
		void Receive()
		{
			string receipt = Open("REC");
			Assert.True(Request().Run(receipt, "PreSaveReceipt", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", "4" }, { "ebUnitCost", "4.00" }, { "ebVendor", "" }, { "ebVendorCatalog", "" }, { "ebPurchaseOrder", "" },
				{ "ebPOLineItem", "" }, { "ebPODelivery", "" }, { "ebPackingSlipNumber", "" }, { "ebDate", "" } }, "btnSave").Result.IsSuccess);
		}

		/// <summary>Saves the reverse page opened from the menu's link with this transaction number, as Save posts it.</summary>
		ViewResult Reverse(string reverse, string transactionNumber)
		{
			return Request().Run(reverse, "SaveReverse", new Dictionary<string, object> { { "ebTransactionNumber", transactionNumber }, { "ebReason", "Mistake" },
				{ "ebDate", "" }, { "ebEmployee", "" } }, "btnSave");
		}

		[Fact]
		public void ReversingAReceiptPickedInThePopupTakesItsPartsBackOut()
		{
			Receive();
			string reverse = Open("REVR");
			// The popup is opened by the transaction-number box itself. Its AppletId is kept so
			// the search, the grid and the row choice can be posted to it.
			string popup = Request().Run(reverse, "OpenReverseTrasactionPopup", new Dictionary<string, object> { { "ebTransactionNumber", "" } }, "ebTransactionNumber").AppletId;
			Request().Run(popup, "PerformSearch", new Dictionary<string, object>(), "btnSearch");
			GridState grid = (GridState)Request().Show(popup).Controls["gdTransactionLookup"];
			// Posting key 2 marks the grid row of receipt 2 as selected, with no cells edited;
			// SelectRow then reads that selection.
			grid.Post(new object[] { 2 }, new Dictionary<object, Dictionary<string, object>>());
			Request().Run(popup, "SelectRow", new Dictionary<string, object> { { "gdTransactionLookup", grid } }, "gdTransactionLookup");
			// Choosing the row writes the number back into the reverse page's box as an integer.
			Assert.Equal(2, Request().Show(reverse).Controls["ebTransactionNumber"]);

			ViewResult saved = Reverse(reverse, "2");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// Taking 4 at 4.00 back out of 14 parts worth 41.00 leaves 25.00 over 10, so the
			// average returns to 2.5.
			Assert.Equal("10.0 2.5", Scalar("SELECT QTYONHAND || ' ' || AVGCOST FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// Reversal 3 carries the negated quantity, points back at receipt 2 through REFTRNNO,
			// and keeps the bucket and the reason.
			Assert.Equal("REV -4.0 2 2 Mistake", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || REFTRNNO || ' ' || STKKEY || ' ' || REASON FROM INVENTORY.PRTTRNV WHERE TRNNO = 3"));
			// The link table pairs the reversed transaction with the reversal that undid it.
			Assert.Equal("2 3", Scalar("SELECT REVTRNNO || ' ' || TRNNO FROM INVENTORY.PRTTRNREV"));
			AssertShown(reverse, "PostAddTransaction.aspx");
		}

		[Fact]
		public void ReversingAnAdjustmentPutsTheQuantityAndAverageCostBack()
		{
			string adjustment = Open("ADJ");
			Request().Run(adjustment, "PreSaveAdjustment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQtyOnHand", "12" }, { "ebAdjustmentQty", "" }, { "ebReason", "Count" }, { "ebDate", "" } }, "btnSave");
			// With unit cost "SPCY" the 2 parts added come in at 4.00: 10 at 2.5 plus 2 at 4.00 is
			// 33.00 over 12, an average of 2.75.
			Assert.True(Request().Run(adjustment, "ContinueWithUnitCost", new Dictionary<string, object> { { "rbUnitCost", "SPCY" }, { "ebUnitCost", "4.00" } }, "tbProvideUnitCost").Result.IsSuccess);
			Assert.Equal("12.0 2.75", Scalar("SELECT QTYONHAND || ' ' || AVGCOST FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));

			string reverse = Open("REVA");
			// The adjustment is transaction 2 here, since no receipt comes before it.
			ViewResult saved = Reverse(reverse, "2");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal("10.0 2.5", Scalar("SELECT QTYONHAND || ' ' || AVGCOST FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// The reversal takes back out the 2 the adjustment added, so 33.00 less 8.00 over 10
			// gives 2.5 again.
			Assert.Equal("REV -2.0 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || REFTRNNO FROM INVENTORY.PRTTRNV WHERE TRNNO = 3"));
			AssertShown(reverse, "PostAddTransaction.aspx");
		}

		/// <summary>After receipt 2 was reversed by transaction 3: that receipt again, the reversal itself, a number no transaction has,
		/// and a receipt of 20 (transaction 4) whose parts are no longer all on hand.</summary>
		[Theory]
		[InlineData("2", "This transaction has already been reversed.")]
		[InlineData("3", "Only receipt and adjustment transactions may be reversed.")]
		[InlineData("999", "The transaction number does not exist.")]
		[InlineData("4", "This transaction may not be reversed.")]
		public void ReversalIsRefusedWithItsMessage(string transactionNumber, string message)
		{
			Receive();
			string reverse = Open("REVR");
			Assert.True(Reverse(reverse, "2").Result.IsSuccess);
			// Transaction 4 is inserted straight into the table, so stock is not raised: a receipt
			// of 20 cannot be taken back out of only 10 on hand.
			TestDatabase.Sql("INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY, NUMRECVD, UNITCST) VALUES (4, 'REC', 2, 2, 2, 20, 20, 1)");

			// A new reverse page is opened because the first one moved on to its finish page after
			// its save.
			reverse = Open("REVR");
			ViewResult refused = Reverse(reverse, transactionNumber);
			Assert.Equal(message, refused.Commands.OfType<CmdSetValidationMsg>().Single().Message);
			// Only the reversal made above is linked; a refused case adds none.
			Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNREV"));
			// On hand stays at 10, since the 4 received and then reversed cancel out.
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
		}
	}
}
