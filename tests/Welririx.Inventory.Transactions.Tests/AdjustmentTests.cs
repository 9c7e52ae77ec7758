/*
 * Each test opens an adjustment job from the menu, posts the page's boxes with a button, then
 * reads stock row 2 and the transaction rows back with SQL. Raising the count asks for a unit cost
 * on a second page before anything is written. Lowering it saves at once. A count equal to the
 * quantity on hand is refused with a message.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The stock adjustment (ADJ) and average cost adjustment (CAD) jobs from the menu, on P-100 with 10 on hand at 2.50.</summary>
	public class AdjustmentTests : MenuTests
	{
		/// <summary>Opens the adjustment page from the menu's link and saves it with the new quantity on hand, as the Save button posts it.</summary>
		ViewResult Adjust(out string adjustment, string quantityOnHand)
		{
			adjustment = Open("ADJ");
			// The change box posts empty, so the change is derived from the new count against the
			// 10 on hand.
			return Request().Run(adjustment, "PreSaveAdjustment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQtyOnHand", quantityOnHand }, { "ebAdjustmentQty", "" }, { "ebReason", "Count" }, { "ebDate", "" } }, "btnSave");
		}

		[Fact]
		public void PositiveAdjustmentAsksForTheUnitCostThenSetsTheQuantityOnHand()
		{
			string adjustment;
			ViewResult asked = Adjust(out adjustment, "12");
			Assert.Equal("~/Inventory/Transactions/ProvideUnitCost.aspx", asked.View.Url);
			AssertShown(adjustment, "ProvideUnitCost.aspx");
			// Nothing is written while the unit cost is being asked for, so the stock still holds
			// 10.
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));

			// AVG with an empty cost box takes the average cost of 2.50, and the transaction is
			// written only at this point.
			ViewResult saved = Request().Run(adjustment, "ContinueWithUnitCost", new Dictionary<string, object> { { "rbUnitCost", "AVG" }, { "ebUnitCost", "" } }, "tbProvideUnitCost");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", saved.View.Url);
			Assert.Equal(12.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// Worked: a count of 12 against 10 on hand gives TRNQTY 12 and ADJQTY 12 - 10 = 2, at
			// 2.5.
			Assert.Equal("ADJ 12.0 2.0 2.5 Count", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || ADJQTY || ' ' || UNITCST || ' ' || REASON FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
		}

		[Fact]
		public void NegativeAdjustmentTakesThePartsAtTheAverageCostWithoutAsking()
		{
			string adjustment;
			ViewResult saved = Adjust(out adjustment, "8");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal(8.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// Worked: a count of 8 against 10 gives ADJQTY -2, valued at the average of 2.5.
			Assert.Equal("ADJ -2.0 2.5", Scalar("SELECT TRNTYPE || ' ' || ADJQTY || ' ' || UNITCST FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			AssertShown(adjustment, "PostAddTransaction.aspx");
		}

		[Fact]
		public void TheQuantityOnHandNeedsNoAdjustment()
		{
			string adjustment;
			ViewResult refused = Adjust(out adjustment, "10");
			Assert.Equal("The quantity given is the quantity on hand: no adjustment is required.", refused.Commands.OfType<CmdShowMessageBox>().Single().Message);
			// No transaction past number 1 is written.
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		[Fact]
		public void CostAdjustmentSetsTheAverageCostAndShowsIt()
		{
			string adjustment = Open("CAD");
			ViewResult saved = Request().Run(adjustment, "SaveCostAdjustment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "DDBAdjustmentType", "NEW" }, { "ebUnitCost", "3.00" }, { "ebReason", "Revalue" }, { "ebDate", "" } }, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// Worked: a NEW cost of 3.00 stores ADJCST 3 with the 10 on hand as TRNQTY, and the
			// stock row's AVGCOST becomes 3.
			Assert.Equal("CAD 10.0 3 NEW 3", Scalar("SELECT T.TRNTYPE || ' ' || T.TRNQTY || ' ' || T.ADJCST || ' ' || T.ADJTYPE || ' ' || S.AVGCOST"
				+ " FROM INVENTORY.PRTTRNV T JOIN INVENTORY.PRTSTK S ON S.STKKEY = T.STKKEY WHERE T.TRNNO = 2"));
			AssertShown(adjustment, "PostAddTransaction.aspx");
		}
	}
}
