/*
 * Drives the Materials Manager applet through separate AppletHost requests that share one session.
 * It searches a stock area and checks the grid's on-hand and available quantities, then selects a
 * row to open the issue job on it. Closing that job should list the manager's stock again from the
 * database. The requests must run in this order because each one reads the applet state the
 * previous one left in the session.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The Materials Manager from the menu over the real web/ views: a stock area's items and the actions on the chosen ones.</summary>
	public class MaterialsManagerTests
	{
		/// <summary>
		/// Kept for the whole test so every AppletHost built by Request finds the applets opened
		/// earlier.
		/// </summary>
		readonly Hashtable m_Session = new Hashtable();

		AppletHost Request()
		{
			return new AppletHost(m_Session, Path.Combine(TestDatabase.Root, "web"));
		}

		[Fact]
		public void ListsTheAreasStockOpensTheIssueOnTheChosenItemsAndRelistsOnClose()
		{
			TestDatabase.Create();
			TestDatabase.Sql("INSERT INTO PRTAREA (STKAREAKEY, STKAREA) VALUES (2, 'MAIN'), (3, 'EAST');"
				+ "INSERT INTO PRTLOC (STKLOCKEY, STKLOC, STKAREAKEY) VALUES (2, 'A1', 2), (3, 'E1', 3);"
				+ "INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (2, 'P-100', 'Widget'), (3, 'P-200', 'Gadget');"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND, QTYRSV) VALUES (2, 2, 2, 2, 10, 4), (3, 3, 2, 2, 5, 0), (4, 2, 3, 3, 7, 0);");
			string manager = Request().Open("Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet").AppletId;
			Request().Run(manager, "Search", new Dictionary<string, object> { { "ebStockArea", "MAIN" } }, "btnSearch");
			GridState grid = (GridState)Request().Show(manager).Controls["gStockItems"];
			// Only MAIN's stock is listed, so P-100 at EAST (stock key 4) is left out. Available
			// is on hand less reserved, so stock key 2 shows 10 - 4 = 6.
			Assert.Equal(new[] { "P-100 A1 10 6", "P-200 A1 5 5" }, grid.Data.Cast<System.Data.DataRowView>()
				.Select(r => r["gcPartNum"] + " " + r["gcLocation"] + " " + r["gcQtyOnHand"] + " " + r["gcQtyAvail"]));

			// Selects stock key 2, P-100 at MAIN/A1, with no edited cells.
			grid.Post(new object[] { 2L }, new Dictionary<object, Dictionary<string, object>>());
			ViewResult opened = Request().Run(manager, "OpenAction", new Dictionary<string, object> { { "gStockItems", grid } }, "btnIssue");
			Assert.Equal("~/Inventory/Transactions/MaterialsManager/Issue.aspx", opened.View.Url);
			Assert.Equal(new List<int> { 2 }, Request().Load(opened.AppletId).GetStateValue("stockItems"));

			// Changed behind the open issue so the check after closing shows the grid was
			// reloaded: 8 instead of 10.
			TestDatabase.Sql("UPDATE PRTSTK SET QTYONHAND = 8 WHERE STKKEY = 2");
			ViewResult closed = Request().Run(opened.AppletId, "DefaultCloseRule", null, "NavigationBar1");
			Assert.Equal("~/Inventory/MaterialsManagement/MaterialsManager.aspx", closed.View.Url);
			Assert.Equal(8.0, ((GridState)Request().Show(manager).Controls["gStockItems"]).Data[0]["gcQtyOnHand"]);
		}
	}
}
