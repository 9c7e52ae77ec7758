/*
 * Tests the menu's lookup applets. Search opens an applet by its full type name, runs
 * PerformSearch with the posted criteria and returns the grid rows read from a fresh Show. The
 * tests seed PRTTRNV and related rows, then compare results by transaction number, the type shown
 * and the location. Where several rows can come back, they are sorted before the comparison. The
 * direct shipment lookup is driven on a single host so extra where conditions can be added through
 * the applet object.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using TextBox = System.Web.UI.WebControls.TextBox;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The menu's Transaction Lookup and Serial and Lot Search: their applets opened by moniker over the real web/ views.</summary>
	public class LookupTests : MenuTests
	{
		/// <summary>Opens the menu's link and runs the search with these criteria, as the Search button posts them; returns the grid's rows.</summary>
		List<DataRowView> Search(string moniker, string grid, Dictionary<string, object> criteria, out string lookup)
		{
			// The applet must show successfully before the search, and a failed show stops the
			// test here.
			lookup = Request().Open(moniker).AppletId;
			Assert.True(Request().Show(lookup).Result.IsSuccess);
			ViewResult searched = Request().Run(lookup, "PerformSearch", criteria, "btnSearch");
			Assert.True(searched.Result.IsSuccess, searched.Result.Description);
			// The grid is read from a new Show after the search, so the rows are those the page
			// would render.
			return ((GridState)Request().Show(lookup).Controls[grid]).Data.Cast<DataRowView>().ToList();
		}

		[Fact]
		public void TransactionLookupFiltersByTypePartAndLocationAndARowOpensItsViewer()
		{
			// Transactions 2 and 4 are issues and 3 is a receipt. Transaction 4 is of part 3 at
			// stock and location 3, and the others are at location 2.
			TestDatabase.Sql("INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, STKLOCKEY, TRNQTY) VALUES (2, 'ISS', 2, 2, 2, 2, 3), (3, 'REC', 2, 2, 2, 2, 4), (4, 'ISS', 3, 2, 3, 3, 1);");
			Dictionary<string, object> criteria = new Dictionary<string, object> { { "DDBTransactionType", "ISS" }, { "ebStockArea", "" }, { "ebLocationName", "" },
				{ "ebPartNumber", "" }, { "ebEmployeeID", "" } };
			List<DataRowView> issues = Search(typeof(TransactionLookupApplet).FullName, "gdTransactionLookup", criteria, out _);
			// The type column shows the type's name, Issue, and SRCBGTNO shows the location name.
			Assert.Equal("2 Issue A1;4 Issue B1", string.Join(";", issues.Select(r => r["TransactionListing.TransactionNumber"] + " " + r["TRNTYPE"] + " " + r["SRCBGTNO"]).OrderBy(r => r)));

			// Clearing the type and entering P-100 returns that part's issue and receipt, but not
			// transaction 4 of the other part.
			criteria["DDBTransactionType"] = "";
			criteria["ebPartNumber"] = "P-100";
			List<DataRowView> all = Search(typeof(TransactionLookupApplet).FullName, "gdTransactionLookup", criteria, out _);
			Assert.Equal("2 Issue;3 Receipt", string.Join(";", all.Select(r => r["TransactionListing.TransactionNumber"] + " " + r["TRNTYPE"]).OrderBy(r => r)));

			criteria["ebPartNumber"] = "";
			// Filtering on location B1 alone keeps only transaction 4.
			criteria["ebLocationName"] = "B1";
			string lookup;
			Assert.Equal("4", string.Join(";", Search(typeof(TransactionLookupApplet).FullName, "gdTransactionLookup", criteria, out lookup).Select(r => r["TransactionListing.TransactionNumber"])));

			GridState grid = (GridState)Request().Show(lookup).Controls["gdTransactionLookup"];
			// Key 4 is posted as the selected row, so OpenRowViewer opens that transaction in the
			// common viewer.
			grid.Post(new object[] { 4 }, new Dictionary<object, Dictionary<string, object>>());
			ViewResult viewer = Request().Run(lookup, "OpenRowViewer", new Dictionary<string, object> { { "gdTransactionLookup", grid } }, "gdTransactionLookup");
			Assert.Equal("~/Inventory/Transactions/CommonViewer.aspx", viewer.View.Url);
			Assert.Equal(4, Request().Show(viewer.AppletId).Controls["ebTransactionNo"]);
		}

		/// <summary>Direct shipments 2 (P-100) and 3 (P-200): the lookup lists those of the part typed, and of the conditions its caller adds.</summary>
		[Theory]
		[InlineData("P-200", null, "3")]
		[InlineData("", 2, "2")]
		public void DirectShipmentLookupKeepsItsConditions(string part, object number, string found)
		{
			// Transaction 2 is a direct shipment of part 2 and transaction 3 one of part 3.
			// Neither has a stock key.
			TestDatabase.Sql("INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, TRNQTY, NUMRECVD) VALUES (2, 'DIR', 2, 2, 3, 3), (3, 'DIR', 3, 2, 1, 1);");
			string lookup = Request().Open(typeof(DirectShipmentLookupApplet).FullName).AppletId;
			AppletHost host = Request();
			// The criteria are posted with no rule name and the search button as sender.
			host.Run(lookup, null, new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", part }, { "ebPartDescription", "" } }, "btnSearch");
			Welririx.Core.Data.DBOperativeCollection wheres = new Welririx.Core.Data.DBOperativeCollection();
			// When a number is given, an extra condition matches that transaction number exactly.
			if (number != null) wheres.Add(new Welririx.Core.Data.IDOperativeByCommonID("Inventory", "TransactionListing.TransactionNumber", Welririx.Core.Data.ComparisonOperator.EqualTo, number));
			// The search is called on the loaded applet, so the added conditions join those from
			// the posted criteria.
			Assert.True(((DirectShipmentLookupApplet)host.Load(lookup)).PerformSearchAddingWhereOps(wheres).IsSuccess);
			// In the first case P-200 alone finds 3. In the second, no part plus number 2 finds 2.
			Assert.Equal(found, string.Join(";", ((GridState)host.Load(lookup).GetControlValue("gdSearch")).Data.Cast<DataRowView>().Select(r => r[0])));
		}

		[Fact]
		public void SerialLotSearchFindsTheReceivedSerialNumbers()
		{
			// S-1 is part 4 with two serial lots, SN-01 and SN-02, both on receipt 2. Transaction
			// 3 has a lot row only for lot 1.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (4, 'S-1', 'Meter');"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 4, 2, 2, 2);"
				+ "INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY) VALUES (2, 'REC', 4, 2, 4, 2), (3, 'ISS', 2, 2, 2, 1);"
				+ "INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, SERNO) VALUES (2, 4, 'SN-01'), (3, 4, 'SN-02');"
				+ "INSERT INTO PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) VALUES (2, 4, 2, 1), (3, 4, 3, 1);"
				+ "INSERT INTO PRTLTTN (LTTNKEY, TRNNO, STKKEY, STKLOTKEY, QTY) VALUES (2, 2, 4, 2, 1), (3, 2, 4, 3, 1), (4, 3, 4, 1, -1);");
			List<DataRowView> rows = Search(typeof(SerialLotSearchApplet).FullName, "gdSearch", new Dictionary<string, object> { { "DDBTransactionType", "" },
				{ "ebPartNo", "S-1" }, { "ebStockArea", "" } }, out _);
			// Each serial of S-1 is listed once, with receipt 2. Opening the file afterwards with
			// FileShare.None throws if any handle to TransactionType.config is still open.
			Assert.Equal("SN-01 2 Receipt;SN-02 2 Receipt", string.Join(";", rows.Select(r => r["LotTransaction.Lot.SerialNumber"] + " " + r["TransactionListing.TransactionNumber"] + " " + r["TRNTYPE"]).OrderBy(r => r)));
			// the transaction types were read for the list and each row: the file is closed again
			new System.IO.FileStream(System.IO.Path.Combine(TestDatabase.Root, "web", "TransactionType.config"), System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None).Close();
		}

		[Theory]
		[InlineData("12/11/2026", "12/12/2026", "2;3")]
		[InlineData("12/01/2026", "12/10/2026", "")]
		public void TransactionLookupFindsTheDatesTypedAsThePageShowsThem(string from, string to, string found)
		{
			// Transactions 2 and 3 fall on one day at different times, and 4 falls two days later.
			TestDatabase.Sql("INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY, TRNDATE) VALUES (2, 'ISS', 2, 2, 2, 3, '2026-12-11 09:30:00'),"
				+ " (3, 'REC', 2, 2, 2, 4, '2026-12-11 10:00:00'), (4, 'ISS', 2, 2, 2, 1, '2026-12-13 08:00:00');");
			// The range control's first and second items are text boxes, and they take the from
			// and to dates as typed.
			SearchRange range = new SearchRange();
			((TextBox)range.Items[0]).Text = from;
			((TextBox)range.Items[1]).Text = to;
			List<DataRowView> rows = Search(typeof(TransactionLookupApplet).FullName, "gdTransactionLookup", new Dictionary<string, object> { { "DDBTransactionType", "" },
				{ "ebStockArea", "" }, { "ebLocationName", "" }, { "ebPartNumber", "P-100" }, { "ebEmployeeID", "" }, { "SearchRange1", range } }, out _);
			// The first range covers the day of transactions 2 and 3 but not that of 4. The second
			// ends before any of them.
			Assert.Equal(found, string.Join(";", rows.Select(r => r["TransactionListing.TransactionNumber"]).OrderBy(n => n)));
		}

		[Theory]
		[InlineData("ISS", "PreSaveIssue", "ebWorkOrderNumber", "5")]
		[InlineData("REC", "PreSaveReceipt", "ebUnitCost", "4.00")]
		public void TransactionLookupShowsAndFindsTheLocationOfAnIssueOrReceipt(string typeCode, string save, string field, string value)
		{
			string transaction = Open(typeCode);
			// The issue posts a work order and the receipt a unit cost. Both are otherwise 2 of
			// P-100 at MAIN/A1.
			ViewResult saved = Request().Run(transaction, save, new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", "2" }, { field, value } }, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			List<DataRowView> rows = Search(typeof(TransactionLookupApplet).FullName, "gdTransactionLookup", new Dictionary<string, object> { { "DDBTransactionType", "" },
				{ "ebStockArea", "" }, { "ebLocationName", "A1" }, { "ebPartNumber", "" }, { "ebEmployeeID", "" } }, out _);
			// The saved transaction is number 2, and the A1 filter finds it with its location
			// shown.
			Assert.Equal("2 A1", string.Join(";", rows.Select(r => r["TransactionListing.TransactionNumber"] + " " + r["SRCBGTNO"])));
		}
	}
}
