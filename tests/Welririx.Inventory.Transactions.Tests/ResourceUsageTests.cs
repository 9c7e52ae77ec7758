/*
 * Opens the transaction pages the way other modules do and checks that each arrives prefilled,
 * saves as it does from the menu and hands control back. A test opens one of the costs-page
 * applets below with Request().Open. Its InitView shows the menu page and calls the transactions
 * applet as a child, passing the test's arguments with the ParentId marker replaced by its own
 * instance id. Call returns the ids of the child and of the caller. The test shows the child,
 * posts its controls with a few changes and runs the save rule. It then expects the response to
 * come from the caller and reads the callback text the caller recorded.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>
	/// The transaction pages other modules open: their applets call TransactionsApplet with CallChildApplet and the arguments of an InitView
	/// overload, the page saves as from the menu and closes back to the caller. Issue 2 gave 5 of P-100 from MAIN/A1 to the work of the test.
	/// </summary>
	public class ResourceUsageTests : MenuTests
	{
		/// <summary>Issues 5 of P-100 from MAIN/A1 on the issue page to the work order, group project or service request given: transaction 2, with its cost row.</summary>
		void Issued(string workOrder, string groupProject, string serviceRequest)
		{
			// Service request 7 must exist for the service-request case; it is inserted whatever
			// kind of work the case uses.
			TestDatabase.Sql("INSERT INTO SRVREQ (SRNO) VALUES (7)");
			string issue = Open("ISS");
			// In each case exactly one of work order, group project and service is non-empty, so
			// the issue and its cost row belong to that one kind of work.
			Assert.True(Request().Run(issue, "PreSaveIssue", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" },
				{ "ebPartNumber", "P-100" }, { "ebQuantity", "5" }, { "ebWorkOrderNumber", workOrder }, { "ebGroupProjectNumber", groupProject },
				{ "ebServiceNumber", serviceRequest }, { "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebDate", "" } }, "btnSave").Result.IsSuccess);
		}

		/// <summary>Opens the other module's applet, which calls the transactions applet with these arguments (CostsAddApplet.ParentId: its own id).</summary>
		string Call(string parentMoniker, out string parent, params object[] args)
		{
			ViewResult opened = Request().Open(parentMoniker, args);
			// The child call pushes the transactions applet above the caller, so the caller is the
			// stack entry just below the top.
			parent = opened.Stack[opened.Stack.Count - 2].AppletId;
			Assert.True(opened.Result.IsSuccess, opened.Result.Description);
			// After the child call the response belongs to the top applet, the transactions page.
			return opened.AppletId;
		}

		/// <summary>The page shown, with the values of these controls.</summary>
		static string Shown(ViewResult shown, params string[] controls)
		{
			// Drops the shared page path, so one string holds the page file name followed by each
			// listed control's value, turned to text by Converter.CastToString.
			return shown.View.Url.Substring("~/Inventory/Transactions/".Length) + " " + string.Join(" ", controls.Select(c => Converter.CastToString(shown.Controls[c])));
		}

		[Theory]
		[InlineData("MATCOST", "Welririx.WorkManagement.MaterialCost", "Welririx.WorkManagement.WorkOrderCostsAddApplet", "5", "", "")]
		[InlineData("GPPRTCOST", "Welririx.WorkManagement.GroupProjectPartCost", "Welririx.WorkManagement.GroupProjectCostsAddApplet", "", "6", "")]
		[InlineData("MATINSPCOST", "Welririx.CRM.MaterialInspectionCost", "Welririx.CRM.CRMCostsAddApplet", "", "", "7")]
		public void MaterialCostReturnsItsIssueAndClosesBackToTheCostsPage(string table, string costMoniker, string parentMoniker, string workOrder, string groupProject, string serviceRequest)
		{
			Issued(workOrder, groupProject, serviceRequest);
			// Cost key 2 must load after the issue; the loaded component and the marker become the
			// call arguments.
			IComponent cost = (IComponent)ServerApplication.NewComponent(costMoniker, null);
			cost.PrimaryKey = 2;
			Assert.True(cost.LoadByKey().IsSuccess);
			string parent;
			string rfi = Call(parentMoniker, out parent, cost, CostsAddApplet.ParentId);
			ViewResult shown = Request().Show(rfi);
			// The return page is prefilled from the cost: issue 2 and its area, location and part.
			Assert.Equal("ReturnFromIssueTransactionSetup.aspx 2 MAIN A1 P-100", Shown(shown, "ebIssTransNumber", "ebStockArea", "ebLocationName", "ebPartNumber"));

			// Every shown control is posted back, so the save sees the prefilled values; only the
			// quantity is set here.
			Dictionary<string, object> posted = shown.Controls.ToDictionary(c => c.Key, c => c.Value);
			posted["ebQuantity"] = "2";
			ViewResult saved = Request().Run(rfi, "PreSaveReturnFromIssue", posted, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// On hand is 10 less the 5 issued plus the 2 returned, which is 7; the cost row's
			// usage drops from 5 to 3.
			Assert.Equal(7.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(3.0, Scalar("SELECT QTYUSED FROM INVENTORY." + table + " WHERE TRNNO = 2"));
			// The save closes the child, so the response comes from the caller.
			Assert.Equal(parent, saved.AppletId);
			// The callback ran with no values, so the recorded text is the bare method name.
			Assert.Equal("OnSaveReturnFromIssueForm", Request().Show(parent).Controls["callback"]);
		}

		[Theory]
		[InlineData("MATCOST", "Welririx.WorkManagement.MaterialCost", "Welririx.WorkManagement.WorkOrderCostsAddApplet", "5", "", "")]
		[InlineData("GPPRTCOST", "Welririx.WorkManagement.GroupProjectPartCost", "Welririx.WorkManagement.GroupProjectCostsAddApplet", "", "6", "")]
		[InlineData("MATINSPCOST", "Welririx.CRM.MaterialInspectionCost", "Welririx.CRM.CRMCostsAddApplet", "", "", "7")]
		public void DirectShipmentCostReturnsItsShipmentAndClosesBackToTheCostsPage(string table, string costMoniker, string parentMoniker, string workOrder, string groupProject, string serviceRequest)
		{
			TestDatabase.Sql("INSERT INTO SRVREQ (SRNO) VALUES (7)");
			// A direct shipment of 3 at a unit cost of 4.00 for the same work becomes transaction
			// 2.
			string dir = Open("DIR");
			Assert.True(Request().Run(dir, "PreSaveDirectShipment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "P-100" },
				{ "ebQuantity", "3" }, { "ebUnitCost", "4.00" }, { "ebWorkOrderNumber", workOrder }, { "ebGroupProjectNumber", groupProject }, { "ebServiceNumber", serviceRequest },
				{ "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebVendor", "" }, { "ebVendorCatalog", "" }, { "ebPurchaseOrder", "" },
				{ "ebPOLineItem", "" }, { "ebPODelivery", "" }, { "ebPackingSlipNumber", "" }, { "ebDate", "" } }, "btnSave").Result.IsSuccess);
			IComponent cost = (IComponent)ServerApplication.NewComponent(costMoniker, null);
			cost.PrimaryKey = 2;
			Assert.True(cost.LoadByKey().IsSuccess);
			string parent;
			string rfd = Call(parentMoniker, out parent, cost, CostsAddApplet.ParentId);
			ViewResult shown = Request().Show(rfd);
			// This page is checked without a location field: only shipment number, area and part.
			Assert.Equal("ReturnFromDirectShipmentTransactionSetup.aspx 2 MAIN P-100", Shown(shown, "ebDirTransNumber", "ebStockArea", "ebPartNumber"));

			Dictionary<string, object> posted = shown.Controls.ToDictionary(c => c.Key, c => c.Value);
			posted["ebQuantity"] = "1";
			ViewResult saved = Request().Run(rfd, "PreSaveReturnFromDirectShipment", posted, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// Returning 1 writes RFD transaction 3 with NUMRET 1 pointing at shipment 2, and cuts
			// the cost row's usage from 3 to 2.
			Assert.Equal("RFD 1.0 2", Scalar("SELECT TRNTYPE || ' ' || NUMRET || ' ' || DSTRNNO FROM INVENTORY.PRTTRNV WHERE TRNNO = 3"));
			Assert.Equal(2.0, Scalar("SELECT QTYUSED FROM INVENTORY." + table + " WHERE DSTRNNO = 2"));
			Assert.Equal(parent, saved.AppletId);
			// Direct-shipment returns call back through the same OnSaveReturnFromIssueForm as
			// issue returns.
			Assert.Equal("OnSaveReturnFromIssueForm", Request().Show(parent).Controls["callback"]);
		}

		/// <summary>Saves the issue page with these values besides those it shows.</summary>
		ViewResult SaveIssue(string issue, ViewResult shown, string location, string part, string quantity)
		{
			// The values given here overwrite the shown values of the same controls.
			Dictionary<string, object> posted = shown.Controls.ToDictionary(c => c.Key, c => c.Value);
			posted["ebLocationName"] = location;
			posted["ebPartNumber"] = part;
			posted["ebQuantity"] = quantity;
			return Request().Run(issue, "PreSaveIssue", posted, "btnSave");
		}

		[Fact]
		public void StockAreaManagerIssuesInItsAreaAndClosesBackToTheResourcesManager()
		{
			string parent;
			// The manager object, the marker and an area name are the call arguments; the issue
			// page then shows MAIN as its stock area.
			string issue = Call("Welririx.ResourcesManager.ResourcesManagerBrowserApplet", out parent, new Welririx.ResourcesManager.StockAreaManager(), CostsAddApplet.ParentId, "MAIN");
			ViewResult shown = Request().Show(issue);
			Assert.Equal("IssueTransactionSetup.aspx MAIN", Shown(shown, "ebStockArea"));

			ViewResult saved = SaveIssue(issue, shown, "A1", "P-100", "3");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// 10 on hand less the 3 issued.
			Assert.Equal(7.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(parent, saved.AppletId);
			Assert.Equal("OnSaveCreateIssueTransactionForm", Request().Show(parent).Controls["callback"]);
		}

		[Theory]
		[InlineData("Welririx.WorkManagement.WorkOrder", "WorkOrderNumber", 5, "Welririx.WorkManagement.WorkOrderCostsAddApplet", "ebWorkOrderNumber", "WONO")]
		[InlineData("Welririx.WorkManagement.GroupProject", "GroupProjectKey", 6, "Welririx.WorkManagement.GroupProjectCostsAddApplet", "ebGroupProjectNumber", "GPKEY")]
		[InlineData("Welririx.CRM.ServiceRequest", "ServiceRequestNumber", 7, "Welririx.CRM.CRMCostsAddApplet", "ebServiceNumber", "SRNO")]
		public void WorkIssuesTheGivenIssuesPartAndQuantityAndClosesBackWithTheStockBucket(string workMoniker, string numberProperty, int number, string parentMoniker, string box, string column)
		{
			TestDatabase.Sql("INSERT INTO SRVREQ (SRNO) VALUES (7)");
			IComponent work = (IComponent)ServerApplication.NewComponent(workMoniker, null);
			// Setting the number through a named property lets one test cover work orders, group
			// projects and service requests.
			work.SetProperty(numberProperty, number);
			IIssueTransaction given = (IIssueTransaction)ServerApplication.NewComponent("Welririx.Inventory.IssueTransaction", null);
			given.Part.PartNumber = "P-100";
			given.StockInformation.StockInformationKey = 2;
			// The given issue carries part P-100 and stock row 2, which must load; together with
			// the 2.0 quantity they fill area, location, part and quantity on the page.
			Assert.True(given.StockInformation.LoadByKey().IsSuccess);
			string parent;
			string issue = Call(parentMoniker, out parent, work, given, CostsAddApplet.ParentId, 2.0);
			ViewResult shown = Request().Show(issue);
			// The work number appears in the field for its kind, named by box.
			Assert.Equal("IssueTransactionSetup.aspx MAIN A1 P-100 2 " + number, Shown(shown, "ebStockArea", "ebLocationName", "ebPartNumber", "ebQuantity", box));

			Dictionary<string, object> posted = shown.Controls.ToDictionary(c => c.Key, c => c.Value);
			ViewResult saved = Request().Run(issue, "PreSaveIssue", posted, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// Saving the page unchanged issues the given 2, so on hand is 10 - 2 = 8, and the
			// transaction's work column holds the number.
			Assert.Equal(8.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// Scalar hands back integer columns as long, hence the cast.
			Assert.Equal((long)number, Scalar("SELECT " + column + " FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			Assert.Equal(parent, saved.AppletId);
			// Unlike the other callers, this callback receives one value, 2.
			Assert.Equal("OnSaveCreateIssueTransactionForm 2", Request().Show(parent).Controls["callback"]);
		}

		[Fact]
		public void ResourcesManagerIssuesForAWorkOrderAndClosesBackToItsPage()
		{
			string parent;
			// The arguments here are an action name, a work order and a list name, and only work
			// order 5 is checked as prefilled.
			string issue = Call("Welririx.ResourcesManager.ResourcesManagerBrowserApplet", out parent, "Issue", 5, "Work Orders");
			ViewResult shown = Request().Show(issue);
			Assert.Equal("IssueTransactionSetup.aspx 5", Shown(shown, "ebWorkOrderNumber"));

			// SaveIssue copies shown.Controls, so the area set here is posted with them.
			shown.Controls["ebStockArea"] = "MAIN";
			ViewResult saved = SaveIssue(issue, shown, "A1", "P-100", "1");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal("ISS 1.0 5", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || WONO FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			// The save returns to the caller; no callback text is checked.
			Assert.Equal(parent, saved.AppletId);
		}

		[Fact]
		public void ResourcesManagerReservesThePartInItsArea()
		{
			string parent;
			// Area, action name and part as arguments open the reserve page with both area and
			// part filled in.
			string reserve = Call("Welririx.ResourcesManager.ResourcesManagerBrowserApplet", out parent, "MAIN", "Reserve", "P-100");
			ViewResult shown = Request().Show(reserve);
			Assert.Equal("ReserveTransactionSetup.aspx MAIN P-100", Shown(shown, "ebStockArea", "ebPartNumber"));

			Dictionary<string, object> posted = shown.Controls.ToDictionary(c => c.Key, c => c.Value);
			posted["ebLocationName"] = "A1";
			posted["ebQuantity"] = "4";
			ViewResult saved = Request().Run(reserve, "SaveReserve", posted, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal(4.0, Scalar("SELECT QTYRSV FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// The reservation ends on the child's confirmation page, as it does from the menu.
			AssertShown(reserve, "PostAddTransaction.aspx");
		}

		[Theory]
		[InlineData("MATCOST", "5", "", "")]
		[InlineData("GPPRTCOST", "", "6", "")]
		[InlineData("MATINSPCOST", "", "", "7")]
		public void IssueInUnitsOfIssueCostsItsPartsAndItsReturnTakesTheirCostBack(string table, string workOrder, string groupProject, string serviceRequest)
		{
			// Each unit of issue now holds 2 parts.
			TestDatabase.Sql("UPDATE PRTSTK SET QTYPERUOI = 2 WHERE STKKEY = 2");
			Issued(workOrder, groupProject, serviceRequest);
			// The cost row counts 5 units of issue, while 5 × 2 = 10 parts leave the bucket,
			// taking on hand from 10 to 0.
			Assert.Equal("5.0 25", Scalar("SELECT QTYUSED || ' ' || TOTCOST FROM INVENTORY." + table));

			string rfi = Open("RFI");
			ViewResult returned = Request().Run(rfi, "PreSaveReturnFromIssue", new Dictionary<string, object> { { "ebIssTransNumber", "2" }, { "ebStockArea", "MAIN" },
				{ "ebLocationName", "A1" }, { "ebPartNumber", "P-100" }, { "ebQuantity", "2" }, { "ebDate", "" } }, "btnSave");
			Assert.True(returned.Result.IsSuccess, returned.Result.Description);
			// Returning 2 units lowers usage to 3 and cost from 25 to 15, which is 5 per unit, and
			// puts 2 × 2 = 4 parts back.
			Assert.Equal("3.0 15 4.0", Scalar("SELECT QTYUSED || ' ' || TOTCOST || ' ' || (SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2) FROM INVENTORY." + table));
		}
	}

	/// <summary>Stand-in of another module's costs page as far as it calls the transactions applet: shows its page and calls the applet with its
	/// arguments, handing its own id where the test writes ParentId; the callback the transaction page runs on closing is recorded in "callback".</summary>
	public abstract class CostsAddApplet : VisualApplet
	{
		/// <summary>
		/// Marker in the argument list that InitView swaps for the caller's own instance id.
		/// </summary>
		public const string ParentId = "{parent}";

		public Result InitView(params object[] args)
		{
			// The page result and the child call's result are joined with +, which keeps the worse
			// of the two.
			Result result = SetViewPage("~/Inventory/Transactions/TransactionMenu.aspx");
			// Only arguments equal to the marker string are replaced; the others pass through
			// unchanged and in order.
			object[] call = args.Select(a => ParentId.Equals(a) ? VContext.InstanceId : a).ToArray();
			return result + CallChildApplet("Welririx.Inventory.Transactions.TransactionsApplet", null, call);
		}

		public Result OnSaveReturnFromIssueForm(params object[] values)
		{
			// Records the method name followed by each value with a leading space, so a call
			// without values leaves just the name.
			return SetControlValue("callback", "OnSaveReturnFromIssueForm" + string.Concat(values.Select(v => " " + v)));
		}

		public Result OnSaveCreateIssueTransactionForm(params object[] values)
		{
			// Same recording as the return callback, under the issue callback's name.
			return SetControlValue("callback", "OnSaveCreateIssueTransactionForm" + string.Concat(values.Select(v => " " + v)));
		}
	}
}

namespace Welririx.WorkManagement
{
	/// <summary>
	/// Empty subclasses give the tests full type names to open as monikers; all behavior comes from
	/// CostsAddApplet.
	/// </summary>
	public class WorkOrderCostsAddApplet : Welririx.Inventory.Transactions.Tests.CostsAddApplet { }

	public class GroupProjectCostsAddApplet : Welririx.Inventory.Transactions.Tests.CostsAddApplet { }
}

namespace Welririx.CRM
{
	/// <summary>
	/// Same for the service-request costs page.
	/// </summary>
	public class CRMCostsAddApplet : Welririx.Inventory.Transactions.Tests.CostsAddApplet { }
}

namespace Welririx.ResourcesManager
{
	/// <summary>
	/// Same for the resources manager.
	/// </summary>
	public class ResourcesManagerBrowserApplet : Welririx.Inventory.Transactions.Tests.CostsAddApplet { }

	/// <summary>The stock area manager the resources manager hands in; the transactions applet reads only its type name.</summary>
	public class StockAreaManager { }
}
