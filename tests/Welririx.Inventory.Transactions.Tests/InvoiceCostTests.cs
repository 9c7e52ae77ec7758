/*
 * Drives invoice cost entry through the menu's applets against a test database. The constructor
 * seeds two vendors and three zero-cost receipts. AddReceipts opens the setup and fills it from
 * the receipt popup, and Save builds on it to post the invoice. Each test reads the outcome back
 * with SQL or from the controls of the setup, its viewer or a popup. Save can post a vendor other
 * than the one the receipts were chosen for, which is how a vendor mismatch is provoked. Tests
 * that use the viewer open it from the setup applet after Save.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>Stock invoice cost from the menu: vendor V1 with two receipts of P-100 into MAIN/A1 that came without a unit cost (4 on PS-1, 6 on PS-2),
	/// vendor V2 with one (2 on PS-3).</summary>
	public class InvoiceCostTests : MenuTests
	{
		/// <summary>
		/// Vendor keys 2 and 3 are V1 and V2, and the receipts point at them through VNDKEY. Their
		/// zero UNITCST is what the distribution and no-cost prompt tests start from.
		/// </summary>
		public InvoiceCostTests()
		{
			TestDatabase.Sql("INSERT INTO VENDOR (VNDKEY, VNDCODE) VALUES (2, 'V1'), (3, 'V2');"
				+ "INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY, NUMRECVD, UNITCST, VNDKEY, PACKSLIP) VALUES"
				+ " (2, 'REC', 2, 2, 2, 4, 4, 0, 2, 'PS-1'), (3, 'REC', 2, 2, 2, 6, 6, 0, 2, 'PS-2'), (4, 'REC', 2, 2, 2, 2, 2, 0, 3, 'PS-3');");
		}

		/// <summary>Opens Invoice Cost Setup from the menu and adds the vendor's receipts chosen in its popup with these values; gives what Add receipts gave.</summary>
		ViewResult AddReceipts(out string setup, Dictionary<string, object> posted)
		{
			// The setup applet is opened by its full type name and shown before any rule runs on
			// it. Its id goes back through setup so callers keep driving the same applet.
			setup = Request().Open(typeof(InvoiceCostSetupApplet).FullName).AppletId;
			Request().Show(setup);
			// An applet id equal to setup means no popup opened, as when the vendor is refused.
			// The caller then gets the setup's own result with its message commands.
			ViewResult popup = Request().Run(setup, "OnInvoiceReceiptPopup", posted, "btnAddReceipts");
			if (popup.AppletId != setup)
			{
				Request().Run(popup.AppletId, "PerformSearch", new Dictionary<string, object>(), "btnSearch");
				GridState receipts = (GridState)Request().Show(popup.AppletId).Controls["gdSearch"];
				// Every row's first column is posted as selected, so all receipts the search
				// offers for the vendor are taken. The empty dictionary posts no edited cells.
				receipts.Post(receipts.Data.Cast<System.Data.DataRowView>().Select(r => r[0]).ToList(), new Dictionary<object, Dictionary<string, object>>());
				Request().Run(popup.AppletId, "OnSelect", new Dictionary<string, object> { { "gdSearch", receipts } }, "btnSelect");
			}
			return popup;
		}

		/// <summary>Adds the vendor's receipts and saves with the vendor and invoice number given then (without a popup: what adding receipts gave).</summary>
		ViewResult Save(out string setup, string vendor, string invoice, string savedVendor)
		{
			// The same dictionary is posted again to SaveInvoiceCost with only ebVendor swapped,
			// so the invoice number reaches the save unchanged.
			Dictionary<string, object> posted = new Dictionary<string, object> { { "ebVendor", vendor }, { "ebInvoiceNumber", invoice } };
			ViewResult popup = AddReceipts(out setup, posted);
			// Without a popup the receipts were never added, so the refusal is returned as it is
			// and SaveInvoiceCost never runs.
			if (popup.AppletId == setup)
			{
				return popup;
			}
			Request().Show(setup);
			// When savedVendor differs from vendor, the invoice is saved under a vendor other than
			// the one its receipts came from. InvoiceIsRefused relies on this.
			posted["ebVendor"] = savedVendor;
			return Request().Run(setup, "SaveInvoiceCost", posted, "btnSave");
		}

		[Fact]
		public void InvoiceIsSavedWithTheVendorsReceipts()
		{
			string setup;
			ViewResult saved = Save(out setup, "V1", "INV-1", "V1");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal("~/Inventory/Transactions/StockInvoice/InvoiceCostSummary.aspx", saved.View.Url);
			// The new invoice is read at INVKEY 2 with VNDKEY 2, which is V1 as seeded.
			Assert.Equal("INV-1 2", Scalar("SELECT INVNO || ' ' || VNDKEY FROM INVENTORY.PRTINV WHERE INVKEY = 2"));
			// Only V1's receipts 2 and 3 are linked, with their quantities and pack slips, and
			// each of their PRTTRNV rows is marked used on an invoice. V2's receipt 4 stays out.
			Assert.Equal("2 4.0 PS-1 Y;3 6.0 PS-2 Y", Scalar("SELECT GROUP_CONCAT(R.TRNNO || ' ' || R.QTY || ' ' || R.PACKSLIP || ' ' || T.USEDONINV, ';') FROM INVENTORY.PRTINVRCT R"
				+ " JOIN INVENTORY.PRTTRNV T ON T.TRNNO = R.TRNNO WHERE R.INVKEY = 2"));
		}

		[Fact]
		public void ViewersNextShowsTheNextInvoice()
		{
			string setup;
			Save(out setup, "V1", "INV-1", "V1");
			// A second invoice, of V2 at key 3, gives InfoNext a record to move to after the one
			// just saved.
			TestDatabase.Sql("INSERT INTO PRTINV (INVKEY, INVNO, VNDKEY) VALUES (3, 'INV-2', 3);");
			string viewer = Request().Run(setup, "OpenInfoviewer", new Dictionary<string, object>(), "btnView").AppletId;
			Request().Show(viewer);
			Assert.True(Request().Run(viewer, "InfoNext", new Dictionary<string, object>(), "btnNext").Result.IsSuccess);
			Assert.Equal("INV-2", Request().Show(viewer).Controls["ebInvoiceNumber"]);
		}

		[Fact]
		public void AdditionalCostIsSpreadByValueAndDistributedToTheAverageCost()
		{
			string setup;
			Save(out setup, "V1", "INV-1", "V1");
			// The unit costs go on the invoice's receipt rows, not on the transactions.
			// Distribution is expected to carry them over to PRTTRNV.
			TestDatabase.Sql("UPDATE PRTINVRCT SET UNITCST = 4 WHERE TRNNO = 2; UPDATE PRTINVRCT SET UNITCST = 5 WHERE TRNNO = 3;");
			string viewer = Request().Run(setup, "OpenInfoviewer", new Dictionary<string, object>(), "btnView").AppletId;
			ViewResult shown = Request().Show(viewer);
			// The unit cost total is quantity times unit cost summed over the receipts: 4 x 4 + 6
			// x 5 = 16 + 30 = 46.00.
			Assert.Equal("46.00", shown.Controls["ebTotalUnitCost"]);
			// The additional cost is entered on its own tab, which is shown before the calculate
			// rule runs.
			Request().ShowTab(viewer, "tpAdditional");
			ViewResult calculated = Request().Run(viewer, "OnCalculateInvoceCost", new Dictionary<string, object> { { "ebAdditionalCost", "10.00" } }, "btnCalculate");
			Assert.True(calculated.Result.IsSuccess, calculated.Result.Description);
			shown = Request().Show(viewer);
			// The invoice cost adds the 10.00 additional cost to the 46.00 unit cost total, giving
			// 56.00. That figure is shown as both the invoice cost and the total cost.
			Assert.Equal("46.00 10.00 56.00 56.00", string.Join(" ", new[] { "ebTotalUnitCost", "ebTotalAdditionalCost", "ebTotalInvoiceCost", "ebTotalCost" }.Select(c => shown.Controls[c])));
			Assert.True(Request().Run(viewer, "OnDistributeInvoiceCost", new Dictionary<string, object>(), "btnDistribute").Result.IsSuccess);
			// 10 on hand at 2.50 took in 10 more at no cost: the 56.00 the invoice says they cost raise the average by 5.60
			Assert.Equal("8.1", Scalar("SELECT AVGCOST || '' FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// After distribution the transactions carry the invoice's unit costs, 4 and 5, and the
			// invoice's DISTRIBUTED flag reads 1.
			Assert.Equal("4 5 1", Scalar("SELECT (SELECT UNITCST FROM PRTTRNV WHERE TRNNO = 2) || ' ' || (SELECT UNITCST FROM PRTTRNV WHERE TRNNO = 3) || ' ' || DISTRIBUTED FROM PRTINV WHERE INVKEY = 2"));
			// A second distribution of the same invoice is refused with a message box, so the
			// average is raised only once.
			ViewResult again = Request().Run(viewer, "OnDistributeInvoiceCost", new Dictionary<string, object>(), "btnDistribute");
			Assert.Equal("The invoice cost has already been distributed.", again.Commands.OfType<CmdShowMessageBox>().Single().Message);
		}

		[Theory]
		[InlineData("V1", "V1", "ebInvoiceNumber", "The vendor already has an invoice of this number.")]
		[InlineData("V1", "V2", "ebInvoiceNumber", "The receipts must be of the invoice's vendor.")]
		[InlineData("", "", null, "Enter the vendor before adding receipts.")]
		public void InvoiceIsRefused(string vendor, string savedVendor, string control, string message)
		{
			// In the duplicate case the seeded invoice is INV-1 of V1. In the other cases it is
			// INV-0, so the number cannot cause the refusal. The empty-vendor case seeds INV-1
			// too, but it is refused before any receipt is added.
			TestDatabase.Sql("INSERT INTO PRTINV (INVKEY, INVNO, VNDKEY) VALUES (2, " + (savedVendor == vendor ? "'INV-1'" : "'INV-0'") + ", 2);");
			string setup;
			ViewResult saved = Save(out setup, vendor, "INV-1", savedVendor);
			// A null control means the refusal comes as a message box. Otherwise it comes as a
			// validation message attached to that control.
			Assert.Equal(message, control == null ? saved.Commands.OfType<CmdShowMessageBox>().Single().Message : saved.Commands.OfType<CmdSetValidationMsg>().Single(c => c.ControlId == control).Message);
			// Only the seeded invoice is above key 1, so no refused save wrote a row.
			Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTINV WHERE INVKEY > 1"));
		}

		[Theory]
		[InlineData("Yes", "4 0 1 4.1")]
		[InlineData("No", "0 0 0 2.5")]
		public void ReceiptWithoutUnitCostPromptsAndIsDistributedOnYes(string button, string costs)
		{
			string setup;
			Save(out setup, "V1", "INV-1", "V1");
			// Only receipt 2 gets a cost and receipt 3 stays at zero, which is what raises the
			// prompt.
			TestDatabase.Sql("UPDATE PRTINVRCT SET UNITCST = 4 WHERE TRNNO = 2;");
			string viewer = Request().Run(setup, "OpenInfoviewer", new Dictionary<string, object>(), "btnView").AppletId;
			Request().Show(viewer);
			ViewResult prompt = Request().Run(viewer, "OnDistributeInvoiceCost", new Dictionary<string, object>(), "btnDistribute");
			Assert.StartsWith("A receipt has no unit cost", prompt.Commands.OfType<CmdShowMessageBox>().Single().Message);
			// The prompt is answered with the button named. On Yes, receipt 3 keeps 0, the invoice
			// is flagged and the average becomes 2.50 + 16 / 10 = 4.10. On No, nothing changes.
			Answer(prompt, button);
			// 16.00 more than received at for the 10 on hand at 2.50
			Assert.Equal(costs, Scalar("SELECT (SELECT UNITCST FROM PRTTRNV WHERE TRNNO = 2) || ' ' || (SELECT UNITCST FROM PRTTRNV WHERE TRNNO = 3) || ' ' || DISTRIBUTED"
				+ " || ' ' || (SELECT AVGCOST FROM PRTSTK WHERE STKKEY = 2) FROM PRTINV WHERE INVKEY = 2"));
		}

		[Fact]
		public void ReceiptsAddedShowTheirPartNumbers()
		{
			// Moving receipt 3 onto part 3 and stock 3 gives the grid two different parts to show.
			TestDatabase.Sql("UPDATE PRTTRNV SET PRTKEY = 3, STKKEY = 3 WHERE TRNNO = 3");
			string setup;
			AddReceipts(out setup, new Dictionary<string, object> { { "ebVendor", "V1" }, { "ebInvoiceNumber", "INV-1" } });
			GridState receipts = (GridState)Request().Show(setup).Controls["gdPartInfo"];
			// The column is read by its bound path, and receipt 2's part is expected before
			// receipt 3's.
			Assert.Equal("P-100 P-200", string.Join(" ", receipts.Data.Cast<System.Data.DataRowView>().Select(r => r["InvoiceReceipt.Part.PartNumber"])));
		}

		/// <summary>The viewer's Add receipts: a receipt of a part since deleted is left out, the one chosen after it is added.</summary>
		[Fact]
		public void ReceiptAfterOneOfADeletedPartIsAddedInTheViewer()
		{
			string setup;
			Save(out setup, "V1", "INV-1", "V1");
			// Part 4 is flagged deleted and has receipt 5. Receipt 6, of part 2, follows it. Both
			// are V1's and have no cost.
			TestDatabase.Sql("INSERT INTO PRTCAT (PRTKEY, PRTNO, DELETED) VALUES (4, 'P-OLD', 1);"
				+ "INSERT INTO PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, TRNQTY, NUMRECVD, UNITCST, VNDKEY, PACKSLIP) VALUES"
				+ " (5, 'REC', 4, 2, 2, 1, 1, 0, 2, 'PS-5'), (6, 'REC', 2, 2, 2, 3, 3, 0, 2, 'PS-6');");
			string viewer = Request().Run(setup, "OpenInfoviewer", new Dictionary<string, object>(), "btnView").AppletId;
			Request().Show(viewer);
			string popup = Request().Run(viewer, "OnAddPartReceipts", new Dictionary<string, object>(), "btnAddPartReceipts").AppletId;
			Request().Run(popup, "PerformSearch", new Dictionary<string, object>(), "btnSearch");
			GridState receipts = (GridState)Request().Show(popup).Controls["gdSearch"];
			// Every row the search returns is selected, so leaving receipt 5 out has to happen in
			// the search or the add, not in the selection.
			receipts.Post(receipts.Data.Cast<System.Data.DataRowView>().Select(r => r[0]).ToList(), new Dictionary<object, Dictionary<string, object>>());
			Request().Run(popup, "OnSelect", new Dictionary<string, object> { { "gdSearch", receipts } }, "btnSelect");
			// The inner ORDER BY keeps the concatenation stable. It should give 2 and 3 from the
			// save and 6 from the viewer, with no 5.
			Assert.Equal("2;3;6", Scalar("SELECT GROUP_CONCAT(TRNNO, ';') FROM (SELECT TRNNO FROM INVENTORY.PRTINVRCT WHERE INVKEY = 2 ORDER BY TRNNO)"));
		}

		[Fact]
		public void VendorIsReadOnlyOnceAReceiptIsAdded()
		{
			string setup;
			AddReceipts(out setup, new Dictionary<string, object> { { "ebVendor", "V1" }, { "ebInvoiceNumber", "INV-1" } });
			AppletHost host = Request();
			host.Show(setup);
			// Load gives the applet object itself, so the control's Enabled state is read directly
			// rather than from a posted view.
			EditBox vendor = (EditBox)host.Load(setup).FindControl("ebVendor");
			Assert.False(vendor.Enabled);
			// the box as the page renders it in its form: its "..." button is disabled with it
			Page page = new Page { EnableEventValidation = false };
			page.Controls.Add(new System.Web.UI.HtmlControls.HtmlForm());
			page.Controls[0].Controls.Add(vendor);
			// The "..." input renders with disabled="disabled", so the lookup button follows the
			// edit box's disabled state.
			Assert.Contains("<input type=\"button\" value=\"...\" disabled=\"disabled\"", Render(page));
		}
	}
}
