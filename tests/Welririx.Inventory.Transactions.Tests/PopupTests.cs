/*
 * Checks the part and location lookups raised from the issue job's fields. Each lookup opens a
 * popup applet in the same session and lists stocked parts filtered by what the issue page posted.
 * Choosing a grid row writes that stock record's area, location, part number and description back
 * to the issue page. OpenPopup and Choose make the two posts each lookup needs, and the
 * constructor's data puts P-200 in two areas so the two filters give different lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The stocked-part lookup opened from the issue page, driven through AppletHost over the real web/ views.</summary>
	public class PopupTests
	{
		/// <summary>
		/// Shared by every Request in a test so the issue and popup applets opened in one request
		/// are found in the next.
		/// </summary>
		readonly Hashtable m_Session = new Hashtable();

		public PopupTests()
		{
			TestDatabase.Create();
			TestDatabase.Sql("INSERT INTO PRTAREA (STKAREAKEY, STKAREA) VALUES (2, 'MAIN'), (3, 'WEST');"
				+ "INSERT INTO PRTLOC (STKLOCKEY, STKLOC, STKAREAKEY) VALUES (2, 'A1', 2), (3, 'B1', 2), (4, 'W1', 3);"
				+ "INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (2, 'P-100', 'Widget'), (3, 'P-200', 'Gadget'), (4, 'P-300', 'Bolt');"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY) VALUES (2, 2, 2, 2), (3, 3, 2, 3), (4, 4, 3, 4), (5, 3, 3, 4);");
		}

		AppletHost Request()
		{
			return new AppletHost(m_Session, Path.Combine(TestDatabase.Root, "web"));
		}

		/// <summary>Opens the issue page's popup by rule with the page's values; returns the popup's id.</summary>
		string OpenPopup(string issue, string rule, string sourceId, string stockArea, string partNumber)
		{
			// Posts the page's four fields as the rule reads them, with location and description
			// left empty so only the area or the part narrows the lookup.
			ViewResult opened = Request().Run(issue, rule, new Dictionary<string, object>
				{ { "ebStockArea", stockArea }, { "ebLocationName", "" }, { "ebPartNumber", partNumber }, { "ebPartDescription", "" } }, sourceId);
			Assert.True(opened.Result.IsSuccess, opened.Result.Description);
			Assert.Equal("~/Inventory/Transactions/ShowAreaPartLocationLookup.ascx", opened.View.Url);
			return opened.AppletId;
		}

		/// <summary>Clicks the grid row keyed key (as the page posts it) and runs the grid's rule.</summary>
		ViewResult Choose(string popup, GridState grid, object key)
		{
			// The empty dictionary carries no cell edits, only the selection of this key.
			grid.Post(new[] { key }, new Dictionary<object, Dictionary<string, object>>());
			return Request().Run(popup, "SelectRow", new Dictionary<string, object> { { "gdSearch", grid } }, "gdSearch");
		}

		[Fact]
		public void PartPopupListsTheAreasStockAndFillsThePartOfTheIssue()
		{
			string issue = Request().Open(typeof(TransactionsApplet).FullName, "ISS").AppletId;
			string popup = OpenPopup(issue, "OpenPartPopup", "ebPartNumber", "MAIN", "");
			GridState grid = (GridState)Request().Show(popup).Controls["gdSearch"];
			// With area MAIN only stock keys 2 and 3 match. The list is sorted because the grid's
			// row order is not what this test checks.
			Assert.Equal(new[] { "P-100", "P-200" }, grid.Data.Cast<System.Data.DataRowView>().Select(r => (string)r["StockInformation.Part.PartNumber"]).OrderBy(p => p));

			// Key 3 is P-200 at MAIN/B1; choosing it closes the popup and hands control back to
			// the issue applet.
			ViewResult closed = Choose(popup, grid, 3);
			Assert.Equal(issue, closed.AppletId);
			IDictionary<string, object> shown = Request().Show(issue).Controls;
			Assert.Equal("P-200", shown["ebPartNumber"]);
			Assert.Equal("Gadget", shown["ebPartDescription"]);
			Assert.Equal("MAIN", shown["ebStockArea"]);
			Assert.Equal("B1", shown["ebLocationName"]);
		}

		[Fact]
		public void LocationPopupReturnsTheChosenBucketToTheIssue()
		{
			string issue = Request().Open(typeof(TransactionsApplet).FullName, "ISS").AppletId;
			string popup = OpenPopup(issue, "OpenLocationPopup", "ebLocationName", "", "P-200");
			GridState grid = (GridState)Request().Show(popup).Controls["gdSearch"];
			// Part P-200 with no area gives its stock at MAIN/B1 (key 3) and at WEST/W1 (key 5).
			Assert.Equal(new[] { "B1", "W1" }, grid.Data.Cast<System.Data.DataRowView>().Select(r => (string)r["StockInformation.StockLocation.LocationName"]).OrderBy(l => l));

			Choose(popup, grid, 5);
			IDictionary<string, object> shown = Request().Show(issue).Controls;
			Assert.Equal("WEST", shown["ebStockArea"]);
			Assert.Equal("W1", shown["ebLocationName"]);
			Assert.Equal("P-200", shown["ebPartNumber"]);
			Assert.Equal("Gadget", shown["ebPartDescription"]);
		}
	}
}
