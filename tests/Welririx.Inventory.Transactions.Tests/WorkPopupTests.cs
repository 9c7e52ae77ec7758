/*
 * Tests of the issue page's work order and requisition popups. Each test seeds rows by SQL, opens
 * the issue applet, and runs its popup rule to get the popup's applet id. It then reads the
 * popup's search grid, posts a row choice through Choose, and checks the issue's boxes and the row
 * its save writes. Choose posts the keys into the grid state before running the rule, so the rule
 * sees the clicked row.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The "..." popups of the issue page's work order and requisition boxes, driven through AppletHost over the real web/ views.</summary>
	public class WorkPopupTests : MenuTests
	{
		/// <summary>The issue page's fields as it posts them.</summary>
		static Dictionary<string, object> Fields(string workOrder, string requisition, string lineItem)
		{
			return new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", "P-100" }, { "ebQuantity", "3" },
				{ "ebWorkOrderNumber", workOrder }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" }, { "ebRequisition", requisition },
				{ "ebRequisitionLineItem", lineItem }, { "ebDate", "" } };
		}

		/// <summary>Clicks the grid row keyed key (as the page posts it) and runs the rule.</summary>
		ViewResult Choose(string popup, string rule, GridState grid, params object[] keys)
		{
			// The empty dictionary posts no edited cells, only the selected keys; with no keys
			// nothing is selected.
			grid.Post(keys, new Dictionary<object, Dictionary<string, object>>());
			return Request().Run(popup, rule, new Dictionary<string, object> { { "gdSearch", grid } }, "gdSearch");
		}

		[Fact]
		public void WorkOrderLookupsChoiceIsChargedByTheIssue()
		{
			TestDatabase.Sql("INSERT INTO WKORD (WONO) VALUES (7);");
			string issue = Open("ISS");
			string lookup = Request().Run(issue, "OnPopupWorkOrder", Fields("", "", ""), "ebWorkOrderNumber").AppletId;
			GridState grid = (GridState)Request().Show(lookup).Controls["gdSearch"];
			// Work order 5 isn't inserted by this test, so the lookup also lists rows already in
			// the database; sorting makes the check independent of grid order.
			Assert.Equal(new[] { 5, 7 }, grid.Data.Cast<System.Data.DataRowView>().Select(r => System.Convert.ToInt32(r[0])).OrderBy(w => w));

			Choose(lookup, "SelectRow", grid, 7);
			Assert.Equal("7", Request().Show(issue).Controls["ebWorkOrderNumber"]);
			ViewResult saved = Request().Run(issue, "PreSaveIssue", Fields("7", "", ""), "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// The work order comes back as a long, so the expected value is 7L rather than 7.
			Assert.Equal(7L, Scalar("SELECT WONO FROM INVENTORY.MATCOST"));
		}

		[Fact]
		public void RequisitionLinePopupFillsTheIssuesBoxesAndTheIssueCountsOnTheLine()
		{
			TestDatabase.Sql("INSERT INTO REQ (REQKEY, WONO) VALUES (3, 5);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, STATUS, REQTYPE) VALUES (2, 3, 1, 2, 5, 'A', 1), (3, 3, 2, 2, 5, 'F', 1), (4, 3, 3, 2, 5, 'C', 1);");
			string issue = Open("ISS");
			string popup = Request().Run(issue, "OnRequisitionPopup", Fields("", "", ""), "ebRequisition").AppletId;
			Request().Run(popup, "PerformSearch", new Dictionary<string, object> { { "ebPartNumber", "" }, { "ebWorkOrder", "" }, { "ebGroupProject", "" }, { "ebServiceRequest", "" } }, "btnSearch");
			GridState grid = (GridState)Request().Show(popup).Controls["gdSearch"];
			Assert.Equal(new[] { 1, 2 }, grid.Data.Cast<System.Data.DataRowView>().Select(r => System.Convert.ToInt32(r["LineItemSingle.LineItem"])).OrderBy(l => l));

			// Running the rule with no row posted yields the message box instead of filling the
			// issue.
			ViewResult none = Choose(popup, "OnSelect", grid);
			Assert.Equal("Select a row from the grid.", none.Commands.OfType<CmdShowMessageBox>().Single().Message);

			Choose(popup, "OnSelect", grid, 3);
			IDictionary<string, object> shown = Request().Show(issue).Controls;
			Assert.Equal(3, shown["ebRequisition"]);
			Assert.Equal(2, shown["ebRequisitionLineItem"]);
			ViewResult saved = Request().Run(issue, "PreSaveIssue", Fields("5", "3", "2"), "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// The line's issued quantity equals the ebQuantity of "3" that Fields posts.
			Assert.Equal(3.0, Scalar("SELECT QTYISS FROM INVENTORY.REQLN WHERE REQLNKEY = 3"));
		}
	}
}
