using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>
	/// A transaction job from the menu: TransactionsApplet opened by its type code over the real web/ views, one AppletHost per request,
	/// on a new database: P-100 with 10 on hand at MAIN/A1 (average cost 2.50), P-200 with 4 at MAIN/B1, work order 5, group project 6.
	/// </summary>
	public abstract class MenuTests
	{
		/// <summary>
		/// The session is shared by every AppletHost the test makes, so applet state carries from
		/// one request to the next.
		/// </summary>
		readonly Hashtable m_Session = new Hashtable();

		protected MenuTests()
		{
			TestDatabase.Create();
			TestDatabase.Sql("INSERT INTO PRTAREA (STKAREAKEY, STKAREA) VALUES (2, 'MAIN');"
				+ "INSERT INTO PRTLOC (STKLOCKEY, STKLOC, STKAREAKEY) VALUES (2, 'A1', 2), (3, 'B1', 2);"
				+ "INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (2, 'P-100', 'Widget'), (3, 'P-200', 'Gadget');"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, QTYONHAND, AVGCOST) VALUES (2, 2, 2, 2, 10, 2.5), (3, 3, 2, 3, 4, 1);"
				+ "INSERT INTO WKORD (WONO) VALUES (5); INSERT INTO GRPPRJ (GPKEY) VALUES (6);");
		}

		protected AppletHost Request()
		{
			return new AppletHost(m_Session, Path.Combine(TestDatabase.Root, "web"));
		}

		/// <summary>Opens the menu's link for the type code and shows its page; returns the applet's id.</summary>
		protected string Open(string typeCode)
		{
			string applet = Request().Open(typeof(TransactionsApplet).FullName, typeCode).AppletId;
			// The grant comes after Open because the settings may be swapped once System.Web
			// starts, and a grant made earlier could be lost.
			GrantAllStockAreas();
			Assert.True(Request().Show(applet).Result.IsSuccess);
			return applet;
		}

		/// <summary>The signed-in user may use every stock area, as web.config grants ("*"); settings are read-only, and Mono swaps them once System.Web starts.</summary>
		protected static void GrantAllStockAreas()
		{
			NameValueCollection settings = ConfigurationManager.AppSettings;
			// AppSettings is read-only, so the non-public IsReadOnly flag is cleared by reflection
			// before writing.
			typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false);
			settings["UserPrivileges"] = "*";
		}

		protected static object Scalar(string sql)
		{
			// This throws when the query returns no rows.
			return TestDatabase.Sql(sql).Rows[0][0];
		}

		/// <summary>Clicks the button of this text on the message box shown, as the page renders it: the box's callback gets what the button posts.</summary>
		protected ViewResult Answer(ViewResult shown, string button)
		{
			Page page = new Page();
			shown.Commands.OfType<CmdShowMessageBox>().Single().Apply(page);
			// The regex takes the argument this button posts back to wx$msgbox. With no match the
			// answer is an empty string.
			return Request().Answer(Regex.Match(Render(page), "value=\"" + button + "\" onclick=\"__doPostBack\\('wx\\$msgbox','(\\w*)'\\)").Groups[1].Value);
		}

		/// <summary>The markup a page renders, in a request for "/" (Mono's System.Web finds its configuration from the application's path).</summary>
		internal static string Render(Page page)
		{
			StringWriter html = new StringWriter();
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(html));
			// The virtual path is set for this render only and cleared after it.
			AppDomain.CurrentDomain.SetData(".appVPath", "/");
			page.RenderControl(new System.Web.UI.HtmlTextWriter(html));
			AppDomain.CurrentDomain.SetData(".appVPath", null);
			// The context is cleared so it does not leak into later tests.
			HttpContext.Current = null;
			return html.ToString();
		}

		/// <summary>The page shows without an error box (InitialLoad fills its templates from the applet's state).</summary>
		protected void AssertShown(string applet, string page)
		{
			ViewResult shown = Request().Show(applet);
			Assert.Equal("~/Inventory/Transactions/" + page, shown.View.Url);
			Assert.True(shown.Result.IsSuccess, shown.Result.Description);
			// No commands means neither a message box nor a validation message was raised.
			Assert.Empty(shown.Commands);
		}
	}
}
