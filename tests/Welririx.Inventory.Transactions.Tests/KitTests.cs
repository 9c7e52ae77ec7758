/*
 * Tests kit assembly and disassembly through the menu's transaction applets. The constructor makes
 * K-1 a kit. Next moves past the setup page to the kit parts, Click selects a part in the tree and
 * hands back its stock grid, and Post runs a grid rule with that grid. The click fills the
 * GridState passed in, so later row edits are made on that object and posted back to the rules
 * that change rows. Saving runs on the same applet, and the tests read stock, transactions and lot
 * movements with SQL.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The kit jobs from the menu: TransactionsApplet "ASS" and "DIS"; kit K-1 is 2 x P-100 and 1 x P-200, stocked at MAIN/A1.</summary>
	public class KitTests : MenuTests
	{
		/// <summary>
		/// Part key 4 is K-1. The PRTSUB rows make each kit need 2 of part 2 and 1 of part 3. Stock
		/// 4 is the kit's own bucket and starts empty.
		/// </summary>
		public KitTests()
		{
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (4, 'K-1', 'Kit');"
				+ "INSERT INTO PRTSUB (KITKEY, PRTKEY, SUBPRTKEY, QTYPERKIT) VALUES (2, 4, 2, 2), (3, 4, 3, 1);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 4, 2, 2, 0);");
		}

		/// <summary>Opens the kit page from the menu's link, posts the kit, stock area, location and quantity with Next and shows the kit parts.</summary>
		ViewResult Next(out string kit, string typeCode, string part, string quantity)
		{
			// Open gives the applet id used by every later request on this kit.
			kit = Open(typeCode);
			ViewResult next = Request().Run(kit, "OpenNextPage", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", part }, { "ebQuantity", quantity }, { "ebDate", "" }, { "ebEmployee", "" } }, "btnNext");
			// When the kit parts page is reached, a fresh Show is returned so its tree commands
			// can be read. Otherwise OpenNextPage's refusal is returned with its messages.
			return next.View.Url.EndsWith("KitParts.aspx") ? Request().Show(kit) : next;
		}

		/// <summary>Clicks a kit part of the tree: its stock grid is shown.</summary>
		GridState Click(string kit, string part)
		{
			// A new grid state is posted with the click. The rule fills it, and that same object
			// is returned to the caller.
			GridState grid = new GridState("gdStockInformation");
			// The tree node is named by the part number, which serves as the node id.
			Request().Run(kit, "OnClickNodeRule", new Dictionary<string, object> { { "trKitParts", new TreeSelectionState { ActionNodeId = part } }, { "gdStockInformation", grid } }, "trKitParts");
			return grid;
		}

		ViewResult Post(string kit, string rule, GridState grid)
		{
			// The grid is both the posted value and the sender, as a grid's own event would post
			// it.
			return Request().Run(kit, rule, new Dictionary<string, object> { { "gdStockInformation", grid } }, "gdStockInformation");
		}

		[Fact]
		public void AssembleTakesThePartsNeededAndStocksTheKits()
		{
			string kit;
			ViewResult shown = Next(out kit, "ASS", "K-1", "2");
			// Showing the page adds one tree node per kit part, in the order asserted.
			Assert.Equal(new[] { "P-100", "P-200" }, shown.Commands.OfType<CmdAddTreeNode>().Select(c => c.Node.Id));
			GridState grid = Click(kit, "P-100");
			// 2 kits at 2 of P-100 each need 4.
			Assert.Equal(4.0, Request().Show(kit).Controls["ebQtyNeeded"]);
			Assert.Equal("A1 4", string.Join(";", grid.Data.Cast<DataRowView>().Select(r => r["StockLocation"] + " " + r["AvailableQty"])));

			ViewResult saved = Request().Run(kit, "PreSaveAssembleTran", new Dictionary<string, object>(), "button1");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", saved.View.Url);
			// Stock keys 2, 3 and 4 in order: P-100 drops from 10 to 6, P-200 loses 2, and the kit
			// gains the 2 assembled.
			Assert.Equal("6.0 2.0 2.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY IN (4, 2, 3) ORDER BY STKKEY)"));
			// The kit's unit cost is the parts' cost per kit: (4 x 2.5 + 2 x 1) / 2 = 6.
			Assert.Equal("ASS 4 2.0 6;ASS 2 4.0 2.5;ASS 3 2.0 1", Scalar("SELECT GROUP_CONCAT(TRNTYPE || ' ' || PRTKEY || ' ' || TRNQTY || ' ' || UNITCST, ';') FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
			// the parts used, as the assembly's viewer lists them
			Assert.Equal("2 -4.0;3 -2.0", Scalar("SELECT GROUP_CONCAT(STKKEY || ' ' || QTY, ';') FROM INVENTORY.PRTLTTN WHERE TRNNO = 2"));
			AssertShown(kit, "PostAddTransaction.aspx");
		}

		[Fact]
		public void DisassembleReturnsThePartsToTheLocationsChosen()
		{
			// The kit bucket now holds 2 at an average cost of 6, and both part buckets are marked
			// as primary locations.
			TestDatabase.Sql("UPDATE PRTSTK SET QTYONHAND = 2, AVGCOST = 6 WHERE STKKEY = 4; UPDATE PRTSTK SET PRIMARYLOC = 'Y' WHERE STKKEY IN (2, 3)");
			string kit;
			Next(out kit, "DIS", "K-1", "1");
			GridState grid = Click(kit, "P-100");
			// Selecting row 2 and then posting it as deleted removes P-100's A1 row.
			grid.Post(new object[] { "2" }, new Dictionary<object, Dictionary<string, object>>());
			grid.PostDeleted(new object[] { "2" });
			// After the delete rule the grid object holds no rows.
			Post(kit, "OnDeleteDisStockInfo", grid);
			Assert.Empty(grid.Data.Cast<DataRowView>());

			// The location popup runs with the grid posted and offers only A1 for P-100.
			string popup = Post(kit, "LocationPopup", grid).AppletId;
			GridState locations = (GridState)Request().Show(popup).Controls["gdSearch"];
			Assert.Equal("A1", locations.Data.Cast<DataRowView>().Single()["StockInformation.StockLocation.LocationName"]);
			locations.Post(new object[] { 2L }, new Dictionary<object, Dictionary<string, object>>());
			Request().Run(popup, "SelectRow", new Dictionary<string, object> { { "gdSearch", locations } }, "gdSearch");
			// The row comes back as a new row at A1 for 2 parts at 2.50, which OnAddDisStockInfo
			// has to accept.
			grid.PostNew(new Dictionary<string, string> { { "StockLocation", "A1" }, { "QtySpecified", "2" }, { "UnitCost", "2.5" } }, true);
			Assert.True(Post(kit, "OnAddDisStockInfo", grid).Result.IsSuccess);

			ViewResult saved = Request().Run(kit, "PreSaveDisassembleTran", new Dictionary<string, object>(), "button1");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", saved.View.Url);
			// Disassembling 1 kit returns 2 of P-100 (10 to 12) and 1 of P-200, and takes the kit
			// from 2 to 1.
			Assert.Equal("12.0 5.0 1.0", Scalar("SELECT GROUP_CONCAT(QTYONHAND, ' ') FROM (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY IN (4, 2, 3) ORDER BY STKKEY)"));
			// One DIS transaction for the kit and one for each of its two parts makes 3.
			Assert.Equal(3L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNTYPE = 'DIS'"));
		}

		/// <summary>A disassembly row moved to a location with no cost, its unit cost left 0, is refused and stays as it was, its quantity too.</summary>
		[Fact]
		public void DisassemblyRowRefusedForNoUnitCostStaysAsItWas()
		{
			// Stock 5 puts P-100 at B1 with an average cost of 0, so a row moved there has no cost
			// to take.
			TestDatabase.Sql("UPDATE PRTSTK SET QTYONHAND = 2, AVGCOST = 6 WHERE STKKEY = 4; UPDATE PRTSTK SET PRIMARYLOC = 'Y' WHERE STKKEY IN (2, 3);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND, AVGCOST) VALUES (5, 2, 2, 3, 1, 0)");
			string kit;
			Next(out kit, "DIS", "K-1", "1");
			GridState grid = Click(kit, "P-100");
			// Row 2 is posted as edited to B1 for 5 at unit cost 0, with no row selected.
			grid.Post(new object[0], new Dictionary<object, Dictionary<string, object>> { { "2", new Dictionary<string, object> { { "StockLocation", "B1" }, { "QtySpecified", "5" }, { "UnitCost", "0" } } } });
			Assert.Equal("Unit cost should be entered.", Post(kit, "OnUpdateDisStockInfo", grid).Commands.OfType<CmdSetValidationMsg>().Single().Message);
			// The quantity specified stays at 2, the 1 kit times 2, as it was before the edit.
			Assert.Equal(2.0, Request().Show(kit).Controls["ebQtySpecified"]);
			// Clicking again rebuilds the grid from the applet, and row 2 is still at A1 for 2.
			Assert.Equal("2 A1 2", string.Join(";", Click(kit, "P-100").Data.Cast<DataRowView>().Select(r => r["StkKey"] + " " + r["StockLocation"] + " " + r["QtySpecified"])));
		}

		[Fact]
		public void APartWithoutKitPartsIsNotAKit()
		{
			string kit;
			ViewResult next = Next(out kit, "ASS", "P-100", "1");
			// When the part has no kit parts, the setup page stays up and shows a message box.
			Assert.Equal("~/Inventory/Transactions/AssembleTransactionSetup.aspx", next.View.Url);
			Assert.Equal("This part is not a kit.", next.Commands.OfType<CmdShowMessageBox>().Single().Message);
		}

		/// <summary>The quantity is checked against the on hand of the location the row names (P-100 has 10 at A1, 3 at B1).</summary>
		[Theory]
		[InlineData("A1", "12")]
		[InlineData("B1", "4")]
		public void MoreThanOnHandAtTheLocationIsRefused(string location, string quantity)
		{
			// Stock 5 gives P-100 3 on hand at B1, next to the 10 at A1.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND, AVGCOST) VALUES (5, 2, 2, 3, 3, 2.5)");
			string kit;
			Next(out kit, "ASS", "K-1", "2");
			GridState grid = Click(kit, "P-100");
			// Either edit asks for more than the location holds: 12 against 10 at A1, or 4 against
			// 3 at B1.
			grid.Post(new object[0], new Dictionary<object, Dictionary<string, object>> { { "2", new Dictionary<string, object> { { "StockLocation", location }, { "AvailableQty", quantity } } } });
			CmdSetValidationMsg shown = Post(kit, "OnUpdateStockInfo", grid).Commands.OfType<CmdSetValidationMsg>().Single();
			// The validation targets a grid column, named as the grid id, then "!", then the
			// column.
			Assert.Equal("gdStockInformation!AvailableQty", shown.ControlId);
			Assert.Equal("The quantity specified is greater than the quantity on hand at this location.", shown.Message);
			// The refused edit is put back to the 4 needed.
			Assert.Equal(4.0, grid.Data.Cast<DataRowView>().Single()["AvailableQty"]);
		}

		/// <summary>The location of a kit part chosen again with the popup is added with the quantity specified (its untracked parts are on hand there), lot and serial blank.</summary>
		[Fact]
		public void AssemblyAddsAKitPartLocationChosenAgain()
		{
			string kit;
			Next(out kit, "ASS", "K-1", "2");
			GridState grid = Click(kit, "P-100");
			// Row 2 is selected and then deleted, so the part's location has to be chosen again
			// from the popup.
			grid.Post(new object[] { "2" }, new Dictionary<object, Dictionary<string, object>>());
			grid.PostDeleted(new object[] { "2" });
			Post(kit, "OnDeleteStockInfo", grid);
			string popup = Post(kit, "LocationPopup", grid).AppletId;
			GridState locations = (GridState)Request().Show(popup).Controls["gdSearch"];
			locations.Post(new object[] { 2L }, new Dictionary<object, Dictionary<string, object>>());
			Request().Run(popup, "SelectRow", new Dictionary<string, object> { { "gdSearch", locations } }, "gdSearch");
			// The new row asks for 4 at A1 at 2.50 and gives no lot or serial.
			grid.PostNew(new Dictionary<string, string> { { "StockLocation", "A1" }, { "AvailableQty", "4" }, { "UnitCost", "2.5" } }, true);
			Assert.Empty(Post(kit, "OnAddStockInfo", grid).Commands.OfType<CmdSetValidationMsg>());
			// Lot and serial come back blank, which shows as empty brackets.
			Assert.Equal("A1 4 []", string.Join(";", grid.Data.Cast<DataRowView>().Select(r => r["StockLocation"] + " " + r["AvailableQty"] + " [" + r["LotNo"] + r["SerNo"] + "]")));
			Assert.Equal(4.0, Request().Show(kit).Controls["ebQtySpecified"]);

			ViewResult saved = Request().Run(kit, "PreSaveAssembleTran", new Dictionary<string, object>(), "button1");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", saved.View.Url);
			// Saving takes 4 from stock 2 (10 to 6), and the untracked lot 1 row of that stock
			// falls to the same 6.
			Assert.Equal("6.0 6.0", Scalar("SELECT S.QTYONHAND || ' ' || L.QTY FROM INVENTORY.PRTSTK S JOIN INVENTORY.PRTLTSK L ON L.STKKEY = S.STKKEY AND L.STKLOTKEY = 1 WHERE S.STKKEY = 2"));
		}
	}
}
