using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>Base of the views: learns its applet from ?aid=, posts control values and runs the Rule of the control that posted,
	/// shows the applet's current view (redirects when it changed), applies the applet's commands and a message box when it renders.</summary>
	public class Page : System.Web.UI.Page
	{
		string m_AppletId;
		ViewResult m_Shown;
		Panel m_MessageBox;
		readonly List<Action> m_AfterSave = new List<Action>();

		internal AppletHost Host { get; private set; }
		/// <summary>True while ASP.NET processes this page (false for the page object of a host without web server).</summary>
		internal bool IsLive { get; private set; }

		public string HeaderTitle { get; set; }

		/// <summary>File name of the applet's current view ("PostAddTransaction.aspx").</summary>
		public string ViewPage
		{
			get
			{
				// The newest view of this page's applet; without one, the requested file.
				ViewEntry view = Host == null ? null : Host.Stack.LastOrDefault(v => v.AppletId == m_AppletId);
				return view == null ? System.IO.Path.GetFileName(Request.Path) : System.Web.VirtualPathUtility.GetFileName(view.Url);
			}
		}

		public Result AddCommand(PageCommand command)
		{
			if (Host == null) return Result.Error("The page shows no applet.");
			Host.Commands.Add(command);
			return Result.Success;
		}

		internal void Attach(AppletHost host, string appletId)
		{
			Host = host;
			// The first applet id kept wins over later calls.
			if (m_AppletId == null) m_AppletId = appletId;
		}

		/// <summary>The session's applet host over a dictionary kept in the ASP.NET session.</summary>
		internal static AppletHost SessionHost(System.Web.SessionState.HttpSessionState session)
		{
			Hashtable store = session["wx"] as Hashtable;
			// One store per session. Each call makes a new host over that same store.
			if (store == null) session["wx"] = store = new Hashtable();
			return new AppletHost(store, null);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Set first, so loading for this page goes through LoadControl.
			IsLive = true;
			m_AppletId = Request.QueryString["aid"];
			if (m_AppletId == null) return;
			Host = SessionHost(Session);
			Host.Page = this;
			VisualApplet applet = Host.Load(m_AppletId);
			if (applet == null) return;
			ViewEntry view = applet.TopEntry;
			UserControlContainer main = FindControlDeep("ucView") as UserControlContainer;
			// Dynamic controls are added in Init so that view state and posted values reach them.
			if (main != null && view != null && view.Url.EndsWith(".ascx")) main.Controls.Add(LoadControl(view.Url));
			foreach (KeyValuePair<string, string> swap in applet.Record.Swaps)
			{
				Control container = FindControlDeep(swap.Key);
				if (container is UserControlContainer) new CmdSwapView(swap.Key, swap.Value, LoadControl(swap.Value)).Apply((UserControlContainer)container);
				if (container is TabPage) ((TabPage)container).LoadContent(swap.Value);
			}
			List<KeyValuePair<string, Control>> added;
			if (view != null && applet.Record.Added.TryGetValue(view.Url, out added))
			{
				foreach (KeyValuePair<string, Control> control in added)
				{
					Control container = FindControlDeep(control.Key);
					// Controls whose ID is already in the container are skipped, so IDs stay
					// unique.
					if (container != null && !container.Controls.Cast<Control>().Any(c => c.ID == control.Value.ID)) container.Controls.Add(Copy(control.Value));
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Host == null) return;
			// On the first request nothing is posted, and the top of the stack is shown.
			ViewResult result = IsPostBack ? Post() : null;
			ViewEntry view = result == null ? Host.Stack.LastOrDefault() : result.View;
			if (view == null)
			{
				// Passing false does not end the response, so return stops the rest of the load.
				Response.Redirect(Session["wx:home"] as string ?? "~/", false);
				return;
			}
			// Redirects when the view belongs to another applet or to another page; paths are
			// compared ignoring case.
			if (view.AppletId != m_AppletId || !string.Equals(ResolveTarget(view), Request.AppRelativeCurrentExecutionFilePath, StringComparison.OrdinalIgnoreCase))
			{
				Response.Redirect(ResolveTarget(view) + "?aid=" + System.Web.HttpUtility.UrlEncode(view.AppletId), false);
				return;
			}
			m_Shown = Host.Show(m_AppletId);
			if (!string.IsNullOrEmpty(view.Title)) HeaderTitle = view.Title;
		}

		/// <summary>The page that shows a view: its own .aspx, or View.aspx for a lookup .ascx.</summary>
		internal static string ResolveTarget(ViewEntry view)
		{
			return view.Url.EndsWith(".ascx", StringComparison.OrdinalIgnoreCase) ? "~/View.aspx" : view.Url;
		}

		ViewResult Post()
		{
			VisualApplet applet = Host.Load(m_AppletId);
			if (applet == null) return null;
			string target = Request.Form["__EVENTTARGET"];
			string argument = Request.Form["__EVENTARGUMENT"];
			// Answers from the message box post with target "wx$msgbox".
			if (target == "wx$msgbox") return Host.Answer(argument);
			if (FindControl(target ?? string.Empty) is TabPage) return Host.ShowTab(m_AppletId, FindControl(target).ID);
			Control source = string.IsNullOrEmpty(target) ? null : FindControl(target);
			// An item of a list control posts as "List_2", so the part before the last '_' names
			// the list.
			if (source == null && target != null && target.LastIndexOf('_') > 0) source = FindControl(target.Substring(0, target.LastIndexOf('_'))) as ListControl;
			Dictionary<string, object> posted = new Dictionary<string, object>();
			foreach (Control control in All(this).Where(c => c.ID != null))
			{
				object stored;
				IValueControl valued = control as IValueControl;
				// Buttons post their name rather than __EVENTTARGET, so the button found in the
				// form becomes the source.
				if (control is IButtonControl && Request.Form[control.UniqueID] != null) source = control;
				if (valued == null || control is TextBox && ((TextBox)control).ReadOnly) continue;
				if (control is Grid || control is Tree)
				{
					// Grids and trees post only ticks and edits, so their stored state is restored
					// first.
					if (applet.Record.Controls.TryGetValue(control.ID, out stored)) valued.ControlValue = stored;
					if (control is Grid) ((Grid)control).ReadPost(Request.Form, source == control ? argument : null);
					if (control is Tree && source == control) ((Tree)control).Select(argument);
				}
				// Every valued control is posted by ID; where IDs repeat, the last one wins.
				posted[control.ID] = valued.ControlValue;
			}
			// A label link posts "Rule$text".
			if ((source == null || source is Label) && !string.IsNullOrEmpty(target) && argument != null && argument.Contains("$"))
			{
				// the link of a label (one added when the page was shown, InitialLoad, is made again or gone since): its rule and its text came with the post
				posted[target] = argument.Substring(argument.IndexOf('$') + 1);
				return Host.Run(m_AppletId, argument.Substring(0, argument.IndexOf('$')), posted, target);
			}
			return Host.Run(m_AppletId, source == null ? null : RuleOf(source, argument), posted, source == null ? null : source is Grid ? ((Grid)source).SourceOf(argument) : source.ID);
		}

		static string RuleOf(Control source, string argument)
		{
			if (source is NavigationBar) return argument;
			if (source is Grid) return ((Grid)source).RuleOf(argument);
			WebControl web = source as WebControl;
			EditBox edit = source as EditBox;
			// "popup" runs the box's Rule; any other argument runs its change rule first.
			if (edit != null && argument != "popup") return edit.OnTextChangedRule ?? edit.Attributes["OnChangeRule"] ?? edit.Attributes["Rule"];
			if (edit != null) return edit.Attributes["Rule"];
			return web == null ? null : web.Attributes["OnChangeRule"] ?? web.Attributes["Rule"];
		}

		/// <summary>A new control of the original's type with its id, attributes, style, the settable properties of its classes below Control and copies of its children.</summary>
		static Control Copy(Control original)
		{
			Control copy = (Control)Activator.CreateInstance(original.GetType());
			copy.ID = original.ID;
			// Walks from the actual type up to, but not including, Control.
			for (Type type = original.GetType(); type != typeof(Control); type = type.BaseType)
			{
				foreach (System.Reflection.PropertyInfo property in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)
					.Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
				{
					try
					{
						property.SetValue(copy, property.GetValue(original));
					}
					catch (Exception)
					{
						// a property the copy can't take keeps its default
					}
				}
			}
			WebControl web = original as WebControl;
			if (web != null)
			{
				// Attributes and style are not settable properties, so they are copied one entry
				// at a time.
				foreach (string key in web.Attributes.Keys) ((WebControl)copy).Attributes[key] = web.Attributes[key];
				foreach (string key in web.Style.Keys) ((WebControl)copy).Style[key] = web.Style[key];
			}
			foreach (Control child in original.Controls) copy.Controls.Add(Copy(child));
			return copy;
		}

		internal IEnumerable<Control> AllControls()
		{
			return All(this);
		}

		static IEnumerable<Control> All(Control root)
		{
			foreach (Control control in root.Controls)
			{
				yield return control;
				foreach (Control child in All(control)) yield return child;
			}
		}

		/// <summary>The control with this id anywhere in the page (also "prefix_id" decorated ids).</summary>
		internal Control FindControlDeep(string id)
		{
			List<Control> controls = All(this).Where(c => c.ID != null).ToList();
			// An exact id comes first; then "prefix_id" or a matching ClientID.
			return controls.FirstOrDefault(c => c.ID == id) ?? controls.FirstOrDefault(c => id.EndsWith("_" + c.ID) || c.ClientID == id);
		}

		/// <summary>A change to the control tree made when the page renders, after its view state is saved: the next postback finds the tree it saved.</summary>
		internal void AfterSave(Action change)
		{
			m_AfterSave.Add(change);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Render runs after view state is saved, so these changes are not in it.
			foreach (Action change in m_AfterSave) change();
			base.Render(writer);
		}

		internal void ShowMessage(string message, CmdShowMessageBox.MessageBoxButton buttons)
		{
			AfterSave(() => AddMessage(message, buttons));
		}

		void AddMessage(string message, CmdShowMessageBox.MessageBoxButton buttons)
		{
			if (m_MessageBox == null)
			{
				m_MessageBox = new Panel { CssClass = "wx-msgbox" };
				m_MessageBox.Style["border"] = "2px solid #888";
				m_MessageBox.Style["padding"] = "8px";
				Control form = (Control)Form ?? this;
				// Inserted first in the form, so the box shows above the content.
				form.Controls.AddAt(0, m_MessageBox);
			}
			string post = "__doPostBack('wx$msgbox','{0}')";
			// Called only so the page emits __doPostBack, which the buttons below call directly.
			ClientScript.GetPostBackEventReference(this, string.Empty);
			// OK only hides the box in the browser and does not post. The other choices post "Ok"
			// or "Cancel".
			string choices = buttons == CmdShowMessageBox.MessageBoxButton.Ok
				? "<input type=\"button\" value=\"OK\" onclick=\"this.parentNode.style.display='none'\" />"
				: "<input type=\"button\" value=\"" + (buttons == CmdShowMessageBox.MessageBoxButton.YesNo ? "Yes" : "OK") + "\" onclick=\"" + string.Format(post, "Ok") + "\" /> "
				+ "<input type=\"button\" value=\"" + (buttons == CmdShowMessageBox.MessageBoxButton.YesNo ? "No" : "Cancel") + "\" onclick=\"" + string.Format(post, "Cancel") + "\" />";
			m_MessageBox.Controls.Add(new Literal { Text = "<p>" + Server.HtmlEncode(message) + "</p>" + choices });
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (string.IsNullOrEmpty(HeaderTitle)) HeaderTitle = Title;
			Title = HeaderTitle;
			// Nothing was shown: no applet, or the load redirected.
			if (m_Shown == null) return;
			// The items an applet put into a drop-down list when its view was first shown come back after a popup (a new request without view state).
			VisualApplet applet = Host.Load(m_AppletId);
			Dictionary<string, List<ListItem>> lists = applet == null ? new Dictionary<string, List<ListItem>>() : applet.Record.Lists;
			foreach (DropDownBox box in All(this).OfType<DropDownBox>().Where(b => b.ID != null))
			{
				// A list that has items is recorded; an empty one is refilled from the record.
				if (box.Items.Count > 0) lists[box.ID] = box.Items.Cast<ListItem>().Select(i => new ListItem(i.Text, i.Value)).ToList();
				else if (lists.ContainsKey(box.ID)) box.Items.AddRange(lists[box.ID].Select(i => new ListItem(i.Text, i.Value)).ToArray());
			}
			foreach (Control control in All(this).Where(c => c.ID != null && c is IValueControl).ToList())
			{
				object value;
				// Values are set after the lists are refilled, so a selected value can find its
				// item.
				if (m_Shown.Controls.TryGetValue(control.ID, out value)) ((IValueControl)control).ControlValue = value;
			}
			foreach (PageCommand command in m_Shown.Commands) command.Apply(this);
		}
	}

	/// <summary>Base of info-viewer pages.</summary>
	public class InfoViewerPage : Page
	{
	}
}
