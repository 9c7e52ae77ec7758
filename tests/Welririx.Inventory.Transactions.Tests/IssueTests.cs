/*
 * Tests the stock issue transaction end to end through the menu. Save opens the "ISS" applet and
 * posts a full form to PreSaveIssue. Each test then checks stock, transaction, requisition or
 * work-order rows with SQL and the page shown afterwards. Stock key 2, P-100 at MAIN/A1 with 10 on
 * hand as the assertions show, is the bucket the tests draw on. Short-stock paths continue on the
 * QtyNotEnough page, whose rules run on the same applet id.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The issue job from the menu: TransactionsApplet "ISS" over the real web/ views, one AppletHost per request.</summary>
	public class IssueTests : MenuTests
	{
		/// <summary>Opens the issue page from the menu's link and saves it with these values, as the Save button posts them.</summary>
		ViewResult Save(out string issue, string part, string quantity, string workOrder = "", string groupProject = "", string requisition = "", string lineItem = "")
		{
			// Open returns the id of the issue applet, and every later request in the test
			// addresses it by that id.
			issue = Open("ISS");
			// Every control the Save button posts is included, with empty strings for unused ones,
			// so those fields arrive blank rather than missing.
			return Request().Run(issue, "PreSaveIssue", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", part }, { "ebQuantity", quantity }, { "ebWorkOrderNumber", workOrder }, { "ebGroupProjectNumber", groupProject },
				{ "ebServiceNumber", "" }, { "ebRequisition", requisition }, { "ebRequisitionLineItem", lineItem }, { "ebDate", "" } }, "btnSave");
		}

		[Fact]
		public void IssueTakesTheQuantityFromStockAndShowsTheTransaction()
		{
			string issue;
			ViewResult saved = Save(out issue, "P-100", "3");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// 10 on hand less the 3 issued leaves 7.
			Assert.Equal(7.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// The new transaction is number 2, typed ISS, against stock key 2 and part key 2.
			Assert.Equal("ISS 3.0 2 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || PRTKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			AssertShown(issue, "PostAddTransaction.aspx");
		}

		/// <summary>Parts issued is the quantity x the parts per unit of issue of the bucket at the location of the stock area given (EAST has a C1 too).</summary>
		[Fact]
		public void PartsIssuedCountsTheBucketOfTheLocationInTheStockArea()
		{
			// C1 exists in both EAST (location key 4) and MAIN (key 5). Only MAIN's C1 holds stock
			// 4, with 2 parts per unit of issue.
			TestDatabase.Sql("INSERT INTO PRTAREA (STKAREAKEY, STKAREA) VALUES (3, 'EAST'); INSERT INTO PRTLOC (STKLOCKEY, STKLOC, STKAREAKEY) VALUES (4, 'C1', 3), (5, 'C1', 2);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND, QTYPERUOI) VALUES (4, 2, 2, 5, 10, 2);");
			string issue = Open("ISS");
			// ValidatePartsCost runs as the quantity box's own event, not as a save, so it only
			// fills the page.
			Request().Run(issue, "ValidatePartsCost", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "C1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", "3" } }, "ebQuantity");
			// 3 units at 2 parts per unit of issue gives 6 parts issued.
			Assert.Equal(6.0, Request().Show(issue).Controls["ebPartsIssued"]);
		}

		[Fact]
		public void TooLittleStockPromptsWithTheQuantityAvailableThenIssuesIt()
		{
			string issue;
			ViewResult saved = Save(out issue, "P-100", "12");
			// Asking for 12 against 10 on hand sends the page to QtyNotEnough and leaves the stock
			// untouched.
			Assert.Equal("~/Inventory/Transactions/QtyNotEnough.aspx", saved.View.Url);
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			AssertShown(issue, "QtyNotEnough.aspx");

			// IssueAvailable issues what is on hand: 10. That leaves 0 in stock and a transaction
			// of 10.
			ViewResult issued = Request().Run(issue, "IssueAvailable", new Dictionary<string, object>(), "tbNotEnoughQuantities");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", issued.View.Url);
			Assert.Equal(0.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(10.0, Scalar("SELECT TRNQTY FROM INVENTORY.PRTTRNV WHERE TRNTYPE = 'ISS'"));
		}

		/// <summary>Every bucket of the part (or of its substitute) is listed with its quantity, the untracked too; the one chosen issues.</summary>
		[Theory]
		[InlineData("IssueFromOther", "tbIssueFromOther", "A1 10;B1 20", 4L)]
		[InlineData("IssueSubPart", "tbIssueSubPart", "B1 20", 3L)]
		public void TooLittleStockCanBeIssuedFromAnotherLocationOrASubstitute(string rule, string button, string listed, long chosen)
		{
			// Stock 4 adds a second P-100 bucket holding 20, and stock 3 is raised to 20. The
			// PRTSUB row links part 2 to part 3 as its substitute, one for one.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 2, 2, 3, 20); UPDATE PRTSTK SET QTYONHAND = 20 WHERE STKKEY = 3;"
				+ "INSERT INTO PRTSUB (KITKEY, PRTKEY, SUBPRTKEY, QTYPERKIT) VALUES (2, 2, 3, 1);");
			string issue;
			Save(out issue, "P-100", "12");
			string lookup = Request().Run(issue, rule, new Dictionary<string, object>(), button).AppletId;
			GridState grid = (GridState)Request().Show(lookup).Controls["gdSearch"];
			// The other-location lookup lists both P-100 buckets, A1 and B1. The substitute lookup
			// lists only part 3's bucket at B1.
			Assert.Equal(listed, string.Join(";", grid.Data.Cast<System.Data.DataRowView>().Select(r => r["StockLocation"] + " " + r["Quantity"])));
			// The chosen stock key is posted as the selected row, and SelectRow then issues the 12
			// from that bucket.
			grid.Post(new object[] { chosen }, new Dictionary<object, Dictionary<string, object>>());
			ViewResult issued = Request().Run(lookup, "SelectRow", new Dictionary<string, object> { { "gdSearch", grid } }, "gdSearch");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", issued.View.Url);
			// Lot 1 holds the untracked quantity: stock 2 keeps its 10, while the chosen bucket
			// drops from 20 to 8.
			Assert.Equal("10.0 8.0", Scalar("SELECT GROUP_CONCAT(QTY, ' ') FROM (SELECT QTY FROM INVENTORY.PRTLTSK WHERE STKLOTKEY = 1 AND STKKEY IN (2, " + chosen + ") ORDER BY STKKEY)"));
			Assert.Equal(8.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = " + chosen));
		}

		/// <summary>The other locations' or substitutes' query failing, its error is shown and no lookup opens.</summary>
		[Theory]
		[InlineData("IssueFromOther", "tbIssueFromOther", "PRTLTSK")]
		[InlineData("IssueSubPart", "tbIssueSubPart", "PRTSUB")]
		public void ALookupWhoseQueryFailsShowsTheError(string rule, string button, string table)
		{
			string issue;
			Save(out issue, "P-100", "12");
			// The table the lookup reads is dropped only after the page has reached QtyNotEnough,
			// so the failure hits the lookup itself.
			TestDatabase.Sql("DROP TABLE " + table);
			ViewResult shown = Request().Run(issue, rule, new Dictionary<string, object>(), button);
			// The database error text is passed through to a message box, and the page stays on
			// QtyNotEnough.
			Assert.Contains("no such table", shown.Commands.OfType<CmdShowMessageBox>().Single().Message);
			Assert.Equal("~/Inventory/Transactions/QtyNotEnough.aspx", shown.View.Url);
		}

		[Theory]
		[InlineData("P-200", "", "", "ebPartNumber", "This part is not stocked at the stock area and location given.")]
		[InlineData("P-100", "5", "6", "GroupBox1", "Give only one of work order, group project or service request.")]
		public void InvalidIssueIsRefusedWithAMessageAtItsControl(string part, string workOrder, string groupProject, string control, string message)
		{
			string issue;
			ViewResult saved = Save(out issue, part, "1", workOrder, groupProject);
			// Single requires exactly one validation message, so a second refusal in the same save
			// would fail the test.
			CmdSetValidationMsg shown = saved.Commands.OfType<CmdSetValidationMsg>().Single();
			Assert.Equal(control, shown.ControlId);
			Assert.Equal(message, shown.Message);
			// No transaction beyond key 1 exists, so the refused save wrote nothing.
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		[Fact]
		public void IssueAgainstARequisitionLineCountsOnItAndKeepsToItsWorkOrder()
		{
			TestDatabase.Sql("INSERT INTO WKORD (WONO) VALUES (7); INSERT INTO REQ (REQKEY, WONO) VALUES (3, 5);"
				+ "INSERT INTO REQLN (REQLNKEY, REQKEY, LINENO, PRTKEY, QTY, STATUS, REQTYPE) VALUES (2, 3, 1, 2, 5, 'A', 1);");
			string issue;
			// The requisition is given with work order 7, which is not its own, so the save is
			// refused before any transaction is written.
			ViewResult refused = Save(out issue, "P-100", "3", "7", "", "3", "1");
			Assert.Equal("The work order is not the one of the requisition.", refused.Commands.OfType<CmdShowMessageBox>().Single().Message);
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));

			// With work order 5 the issue saves. The line's issued quantity becomes 3 and the
			// transaction keeps the line's key.
			ViewResult saved = Save(out issue, "P-100", "3", "5", "", "3", "1");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal(3.0, Scalar("SELECT QTYISS FROM INVENTORY.REQLN WHERE REQLNKEY = 2"));
			Assert.Equal(2L, Scalar("SELECT REQLNKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
		}

		[Fact]
		public void IssueToAWorkOrderRecordsItsMaterialUsage()
		{
			string issue;
			ViewResult saved = Save(out issue, "P-100", "3", "5");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// One MATCOST row records work order 5, transaction 2, part and stock 2, and 3 used at
			// 2.5, for a total of 3 x 2.5 = 7.5.
			Assert.Equal("5 2 2 2 3.0 2.5 7.5", Scalar("SELECT WONO || ' ' || TRNNO || ' ' || PRTKEY || ' ' || STKKEY || ' ' || QTYUSED || ' ' || RATE || ' ' || TOTCOST FROM INVENTORY.MATCOST"));
			Assert.Equal(5L, Scalar("SELECT WONO FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
		}
	}
}
