/*
 * Each test writes small view pages and a string file under a fresh temporary root. It then drives
 * test applets through new AppletHost objects that share one session table, so what one call
 * stores is seen by the next, as across browser requests. QtyApplet binds a TestPart to a posted
 * box, asks a message-box question, calls ChildApplet in a modal window and loads local strings.
 * The tests check what each rule leaves in the shown controls, and Dispose removes the root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>Drives applets through AppletHost as pages do: open, show, post values and run a rule, one host per request.</summary>
	public class FrameworkTests : IDisposable
	{
		/// <summary>
		/// A unique folder for each test instance, so no two instances share view files.
		/// </summary>
		readonly string m_Root = Path.Combine(Path.GetTempPath(), "wxfw" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Passed to every host, so state from one request is there for the next.
		/// </summary>
		readonly Hashtable m_Session = new Hashtable();

		public FrameworkTests()
		{
			// PagePath of this namespace: ~/Inventory/Transactions/Tests
			string views = Path.Combine(m_Root, "Inventory", "Transactions", "Tests");
			Directory.CreateDirectory(Path.Combine(views, "Strings"));
			// The box binds to the component registered as Part. The second list item gives only
			// Text, to check that its value is taken from that text.
			File.WriteAllText(Path.Combine(views, "Qty.aspx"), "<wx:EditBox id=\"ebQty\" runat=\"server\" Bind=\"Part.Quantity\" />"
				+ "<wx:DropDownBox id=\"ddUnit\" runat=\"server\"><asp:ListItem Value=\"BX\">Box</asp:ListItem><asp:ListItem Text=\"Each\" /></wx:DropDownBox>");
			File.WriteAllText(Path.Combine(views, "Child.aspx"), "<wx:EditBox id=\"ebName\" runat=\"server\" />");
			// Local strings file named after QtyApplet, in which Hello takes one format argument.
			File.WriteAllText(Path.Combine(views, "Strings", "QtyApplet.xml"), "<strings><string id=\"Hello\">Hello {0}</string></strings>");
		}

		public void Dispose()
		{
			Directory.Delete(m_Root, true);
		}

		AppletHost Request()
		{
			// Each new host stands for one request; only the session and the root carry over
			// between them.
			return new AppletHost(m_Session, m_Root);
		}

		[Fact]
		public void TransactionsAppletShowsTheSetupPageOfItsTypeCode()
		{
			ViewResult opened = Request().Open(typeof(TransactionsApplet).FullName, "REC");
			Assert.True(opened.Result.IsSuccess, opened.Result.Description);
			// The REC type code selects the receipt setup page.
			Assert.Equal("~/Inventory/Transactions/ReceiptTransactionSetup.aspx", opened.View.Url);
		}

		[Fact]
		public void PostedTextReachesTheBoundPropertyAsItsType()
		{
			string id = Request().Open(typeof(QtyApplet).FullName).AppletId;
			Request().Show(id);
			ViewResult result = Request().Run(id, "Save", new Dictionary<string, object> { { "ebQty", "3.5" } }, "btnSave");
			Assert.True(result.Result.IsSuccess, result.Result.Description);
			// The posted text "3.5" reached the double property as 3.5 through the Part.Quantity
			// binding.
			Assert.Equal(3.5, Request().Show(id).Controls["saved"]);
		}

		[Fact]
		public void ListItemsWithTextAsContentOrWithoutValueAreBuiltFromMarkup()
		{
			string id = Request().Open(typeof(QtyApplet).FullName).AppletId;
			AppletHost host = Request();
			host.Show(id);
			System.Web.UI.WebControls.ListControl list = (System.Web.UI.WebControls.ListControl)host.Load(id).FindControl("ddUnit");
			// Box keeps its value BX, while Each, given only as Text, takes its text as its value.
			Assert.Equal("Box=BX Each=Each", string.Join(" ", list.Items.Cast<System.Web.UI.WebControls.ListItem>().Select(i => i.Text + "=" + i.Value)));
		}

		[Fact]
		public void MessageBoxAnswerRunsItsCallbackWithTheControlThatAsked()
		{
			string id = Request().Open(typeof(QtyApplet).FullName).AppletId;
			Request().Run(id, "Ask", null, "btnAsk");
			// The answer arrives in a later request, yet the callback still sees btnAsk as the
			// control that opened the box.
			Request().Answer("Ok");
			Assert.Equal("Ok btnAsk", Request().Show(id).Controls["answered"]);
		}

		/// <summary>An info viewer label's link and a grid row's link (its key), read as the browser reads them (attribute, URL, then script), post the text whole.</summary>
		[Fact]
		public void InfoViewerLabelAndGridRowLinksPostTheirTextWhole()
		{
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			page.Controls.Add(new Welririx.UI.Web.Controls.Label { ID = "lbl", InfoViewer = "Open", Text = "Pipe 3/4\" 50%" });
			System.Data.DataTable rows = new System.Data.DataTable();
			rows.Columns.Add("PartNumber");
			rows.Rows.Add("Pipe 3/4\" 50%");
			Welririx.UI.Web.Controls.Grid grid = new Welririx.UI.Web.Controls.Grid { ID = "gd" };
			grid.AddData(rows);
			page.Controls.Add(grid);
			IEnumerable<string> hrefs = Regex.Matches(MenuTests.Render(page), "<a href=\"([^\"]*)\">Pipe 3/4&quot; 50%</a>").Cast<Match>().Select(m => Uri.UnescapeDataString(HttpUtility.HtmlDecode(m.Groups[1].Value)));
			// Both links carry the text whole, with the quote escaped for the script. The label's
			// argument is prefixed by its InfoViewer name and a $, while the grid's argument is
			// the row key alone.
			Assert.Equal(new[] { "javascript:__doPostBack('lbl','Open$Pipe 3/4\\\" 50%')", "javascript:__doPostBack('gd','Pipe 3/4\\\" 50%')" }, hrefs);
		}

		[Fact]
		public void ChildValuesReachTheParentCallbackAcrossRequests()
		{
			string parent = Request().Open(typeof(QtyApplet).FullName).AppletId;
			ViewResult opened = Request().Run(parent, "OpenChild", new Dictionary<string, object>(), "btnChild");
			Assert.EndsWith("Child.aspx", opened.View.Url);
			ViewResult closed = Request().Run(opened.AppletId, "Choose", new Dictionary<string, object> { { "ebName", "P-100" } }, "btnOk");
			// Closing the child hands control back to the parent applet.
			Assert.Equal(parent, closed.AppletId);
			// The value given to CloseModalView arrives as the parent callback's first argument.
			Assert.Equal("P-100", Request().Show(parent).Controls["chosen"]);
		}

		[Fact]
		public void MissingStringGivesItsIdAndAFailedResult()
		{
			string id = Request().Open(typeof(QtyApplet).FullName).AppletId;
			ViewResult result = Request().Run(id, "Strings", null, null);
			Assert.False(result.Result.IsSuccess);
			IDictionary<string, object> shown = Request().Show(id).Controls;
			Assert.Equal("NoSuchId", shown["missing"]);
			Assert.Equal("Hello Bob", shown["found"]);
		}
	}

	/// <summary>A component with one typed property (no table needed for Get/SetProperty).</summary>
	public class TestPart : Component
	{
		public double Quantity { get { return Get<double>(); } set { Set(value); } }
	}

	public class QtyApplet : VisualApplet
	{
		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();
			// Registers the component under the name Part, with which the view's Bind path starts.
			return result + CompList.Add(new TestPart(), "Part");
		}

		public override Result InitView()
		{
			return SetViewPage("Qty.aspx");
		}

		public Result Save()
		{
			return SetControlValue("saved", ((TestPart)CompList.GetByID("Part")).Quantity);
		}

		public Result Ask()
		{
			return OpenMessageBox("Sure?", new EventDelegate(OnAnswered), Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.OkCancel);
		}

		public Result OnAnswered(params object[] values)
		{
			// values[0] is the button answered, and VContext.SourceID is the control whose rule
			// opened the box.
			return SetControlValue("answered", values[0] + " " + VContext.SourceID);
		}

		public Result OpenChild()
		{
			// OnChildClosed runs when the child closes, and "x" reaches ChildApplet.InitView as
			// its filter.
			return CallChildApplet(typeof(ChildApplet).FullName, new EventDelegate(OnChildClosed), "x");
		}

		public Result OnChildClosed(params object[] values)
		{
			return SetControlValue("chosen", values[0]);
		}

		public Result Strings()
		{
			string missing = null, found = null;
			Result result = LoadLocalString(ref found, "Hello", "Bob");
			// A missing id fails and leaves the id itself as the string. Adding that result makes
			// the whole rule fail even though Hello was found.
			result += LoadLocalString(ref missing, "NoSuchId");
			SetControlValue("found", found);
			SetControlValue("missing", missing);
			return result;
		}
	}

	public class ChildApplet : ChildVisualApplet
	{
		public Result InitView(string filter)
		{
			return OpenModalWindow("Child.aspx", 400, 300, filter);
		}

		public Result Choose()
		{
			return CloseModalView(false, GetControlValue("ebName"));
		}
	}
}
