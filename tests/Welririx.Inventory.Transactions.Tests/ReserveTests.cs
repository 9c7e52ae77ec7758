/*
 * Drives the reserve, return-from-reserve and reserved-issue pages through the menu applet and
 * checks the stock and transaction rows they write. Each test opens a page with Open, fills the
 * shared fields in Save and runs one save rule with btnSave. Reserved seeds two reservations for
 * work order 5, so the return and issue tests start from 10 reserved. Where a save leads to a
 * prompt page, a second rule runs on the same applet id.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The reserve and return-from-reserve jobs from the menu (TransactionsApplet "RES", "RFR"), and the issue against a reservation.</summary>
	public class ReserveTests : MenuTests
	{
		/// <summary>Opens the menu's link for the type code and runs the page's Save rule with the stock bucket and these values.</summary>
		ViewResult Save(out string applet, string typeCode, string rule, string quantity, Dictionary<string, object> values, string location = "A1")
		{
			// The applet id from Open goes back through the out parameter, so a test can run a
			// follow-up rule or check the shown page on the same instance.
			applet = Open(typeCode);
			// These fields overwrite any entry of the same key in values, so callers give only the
			// fields that belong to their own page.
			values["ebStockArea"] = "MAIN";
			values["ebLocationName"] = location;
			values["ebPartNumber"] = "P-100";
			values["ebQuantity"] = quantity;
			values["ebDate"] = "";
			return Request().Run(applet, rule, values, "btnSave");
		}

		ViewResult Reserve(out string reserve, string quantity)
		{
			// Group project, service and requisition are posted empty, so only the work order ties
			// the reservation to work.
			return Save(out reserve, "RES", "SaveReserve", quantity, new Dictionary<string, object> { { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" },
				{ "ebServiceNumber", "" }, { "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebReserveEmployee", "Pat" }, { "ebDateNeeded", "2027-01-05" } });
		}

		/// <summary>Reservation 2 of 4 parts for work order 5 (1 already returned), and 6 more: none of the 10 on hand left available.</summary>
		void Reserved()
		{
			// Reservation 2 still holds 5 - 0 issued - 1 returned = 4, the limit the return and
			// issue cases measure against; 5 + 6 reserved less the 1 returned gives the 10 in
			// QTYRSV.
			TestDatabase.Sql("INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY, QTYISS, QTYRET, WONO) VALUES (2, 'RES', 2, 2, 2, 5, 0, 1, 5), (3, 'RES', 2, 2, 2, 6, 0, 0, 5);"
				+ "UPDATE PRTSTK SET QTYRSV = 10 WHERE STKKEY = 2;");
		}

		[Fact]
		public void ReserveRaisesTheReservedQuantityAndShowsTheTransaction()
		{
			string reserve;
			ViewResult saved = Reserve(out reserve, "4");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal(4.0, Scalar("SELECT QTYRSV FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal("RES 4.0 2 5 Pat 2027-01-05", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || STKKEY || ' ' || WONO || ' ' || RSVBY || ' ' || substr(DTNEEDED, 1, 10) FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			AssertShown(reserve, "PostAddTransaction.aspx");
		}

		[Fact]
		public void ReservingMoreThanIsAvailablePromptsThenReservesTheAvailable()
		{
			string reserve;
			// The first 4 leave 10 - 4 = 6 available, so asking for 8 next must lead to the
			// prompt.
			Reserve(out reserve, "4");
			ViewResult saved = Reserve(out reserve, "8");
			Assert.Equal("~/Inventory/Transactions/QtyNotEnoughReserve.aspx", saved.View.Url);
			// Nothing more is reserved while the prompt waits, so QTYRSV stays at the first 4.
			Assert.Equal(4.0, Scalar("SELECT QTYRSV FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			AssertShown(reserve, "QtyNotEnoughReserve.aspx");

			// ReserveAvailable books only the 6 left as transaction 3, making QTYRSV 4 + 6 = 10.
			ViewResult reserved = Request().Run(reserve, "ReserveAvailable", new Dictionary<string, object>(), "tbReserveAvailable");
			Assert.Equal("~/Inventory/Transactions/PostAddTransaction.aspx", reserved.View.Url);
			Assert.Equal(10.0, Scalar("SELECT QTYRSV FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(6.0, Scalar("SELECT TRNQTY FROM INVENTORY.PRTTRNV WHERE TRNNO = 3"));
		}

		ViewResult Return(out string applet, string quantity, string location = "A1")
		{
			return Save(out applet, "RFR", "SaveReturnFromReserve", quantity, new Dictionary<string, object> { { "ebResTransNumber", "2" } }, location);
		}

		[Fact]
		public void ReturnFromReserveLowersTheReservedQuantityAndCountsOnTheReservation()
		{
			Reserved();
			string rfr;
			// Returning 3 takes QTYRSV from 10 to 7, raises reservation 2's returned count from 1
			// to 4, and writes RFR transaction 4 pointing back to it.
			ViewResult saved = Return(out rfr, "3");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal(7.0, Scalar("SELECT QTYRSV FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(4.0, Scalar("SELECT QTYRET FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			Assert.Equal("RFR 3.0 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || FROMTRNNO FROM INVENTORY.PRTTRNV WHERE TRNNO = 4"));
			AssertShown(rfr, "PostAddTransaction.aspx");
		}

		[Theory]
		[InlineData("5", "A1", "ebQuantity", "The quantity returned exceeds the quantity available for return (4).")]
		[InlineData("1", "B1", "ebStockArea", "The return must be made to the location of the reservation.")]
		public void InvalidReturnIsRefusedWithAMessageAtItsControl(string quantity, string location, string control, string message)
		{
			Reserved();
			// Gives the part a second stock row in the area at another location, which the B1 case
			// needs to reach the reservation's location check.
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 2, 2, 3, 5);");
			string rfr;
			ViewResult saved = Return(out rfr, quantity, location);
			// Single demands exactly one validation message, which must sit on the named control:
			// 5 exceeds the 4 returnable, and B1 is not the reservation's location.
			CmdSetValidationMsg shown = saved.Commands.OfType<CmdSetValidationMsg>().Single();
			Assert.Equal(control, shown.ControlId);
			Assert.Equal(message, shown.Message);
			Assert.Equal(10.0, Scalar("SELECT QTYRSV FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
		}

		ViewResult Issue(out string issue, string quantity, string location = "A1")
		{
			return Save(out issue, "ISS", "PreSaveIssue", quantity, new Dictionary<string, object> { { "ebResTransNumber", "2" }, { "ebWorkOrderNumber", "5" },
				{ "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" }, { "ebRequisition", "" }, { "ebRequisitionLineItem", "" } }, location);
		}

		[Fact]
		public void IssueAgainstAReservationTakesFromIt()
		{
			Reserved();
			string issue;
			// Issuing 3 against reservation 2 lowers both on hand and reserved from 10 to 7,
			// counts 3 as issued on the reservation and links ISS transaction 4 back through
			// RSVTRNNO.
			ViewResult saved = Issue(out issue, "3");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal("7.0 7.0", Scalar("SELECT QTYONHAND || ' ' || QTYRSV FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(3.0, Scalar("SELECT QTYISS FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			Assert.Equal("ISS 3.0 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || RSVTRNNO FROM INVENTORY.PRTTRNV WHERE TRNNO = 4"));
		}

		[Theory]
		[InlineData("5", "A1", "~/Inventory/Transactions/IssueForReserve.aspx", null)]
		[InlineData("1", "B1", "~/Inventory/Transactions/IssueTransactionSetup.aspx", "The issue must be made from the location of the reservation.")]
		public void IssueBeyondTheReservationOrElsewhereIsRefused(string quantity, string location, string page, string message)
		{
			Reserved();
			TestDatabase.Sql("INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND) VALUES (4, 2, 2, 3, 5);");
			string issue;
			ViewResult saved = Issue(out issue, quantity, location);
			// Asking for 5 against the 4 held moves to IssueForReserve with no message box;
			// issuing from B1 stays on the setup page with a message. Either way on hand stays 10.
			Assert.Equal(page, saved.View.Url);
			Assert.Equal(message, saved.Commands.OfType<CmdShowMessageBox>().Select(box => box.Message).SingleOrDefault());
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
		}
	}
}
