using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.AccessControl;

namespace Welririx.UI.Web
{
	/// <summary>Large values kept for the session under generated keys (the session store stands in for the product's session table).</summary>
	public static class SessionUtils
	{
		public static object GetDatabaseSessionValue(IDictionary session, Welririx.Core.AccessControl.User user, string key)
		{
			// A null key reads nothing. Entries carry the "wx:db:" prefix, so they stay apart from
			// other session entries such as "wx:home".
			return key == null ? null : session["wx:db:" + key];
		}

		public static Result SetDatabaseSessionValue(IDictionary session, Welririx.Core.AccessControl.User user, out string key, object value)
		{
			// Every call stores under a new 32-hex-digit key and never overwrites an earlier
			// value, so the caller must keep the key to read the value back.
			key = Guid.NewGuid().ToString("N");
			session["wx:db:" + key] = value;
			return Result.Success;
		}
	}

	/// <summary>Entry: Open.ashx?applet=&lt;moniker&gt;&amp;arg=...: creates the applet, calls the InitView that fits the args and redirects to its view.</summary>
	public class OpenHandler : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
	{
		public bool IsReusable { get { return true; } }

		public void ProcessRequest(System.Web.HttpContext context)
		{
			AppletHost host = Welririx.UI.Web.Controls.Page.SessionHost(context.Session);
			// The referring page's path and query are kept as "wx:home".
			if (context.Request.UrlReferrer != null) context.Session["wx:home"] = context.Request.UrlReferrer.PathAndQuery;
			// With no "arg" in the query string, the applet gets an empty argument list.
			ViewResult result = host.Open(context.Request.QueryString["applet"], context.Request.QueryString.GetValues("arg") ?? new object[0]);
			if (result.View == null)
			{
				// No view was shown, so the result's description is written as encoded text
				// instead of redirecting.
				context.Response.Write(context.Server.HtmlEncode(result.Result.Description));
				return;
			}
			// Passing false for endResponse lets the request finish normally rather than ending it
			// by aborting the thread.
			context.Response.Redirect(Welririx.UI.Web.Controls.Page.ResolveTarget(result.View) + "?aid=" + System.Web.HttpUtility.UrlEncode(result.View.AppletId), false);
		}
	}
}
