using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Page = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web.Events
{
	/// <summary>Callback of child applets and message boxes; kept by applet id and method name between requests.</summary>
	public delegate Result EventDelegate(params object[] parameters);
}

namespace Welririx.UI.Web
{
	/// <summary>The name an applet was created by.</summary>
	public class Moniker
	{
		internal Moniker(string name)
		{
			MonikerName = name;
		}

		public string MonikerName { get; private set; }
	}

	/// <summary>Per-request context of an applet.</summary>
	public class ViewContext
	{
		public string SourceID { get; internal set; }
		public IDictionary Session { get; internal set; }
		public string InstanceId { get; internal set; }
		public Moniker Moniker { get; internal set; }
		public Page Page { get; internal set; }
	}

	/// <summary>A child applet opened by this one.</summary>
	public class VisualDelegate
	{
		internal string AppletId;

		/// <summary>Component property path the child shows (the first InitView argument when it named one).</summary>
		public string Bind { get; internal set; }
	}

	/// <summary>Base of applets: logic behind views, living one request; state, components and views last through the session.</summary>
	public class VisualApplet
	{
		AppletHost m_Host;
		AppletRecord m_Record;
		ViewContext m_Context;
		Welririx.Core.AccessControl.User m_User;
		readonly Dictionary<string, Control> m_Detached = new Dictionary<string, Control>();

		internal AppletRecord Record { get { return m_Record; } }

		internal void Attach(AppletHost host, AppletRecord record)
		{
			m_Host = host;
			m_Record = record;
			// Without a host page, a new page is attached to the host under this record's id.
			Page page = host.Page ?? new Page();
			page.Attach(host, record.Id);
			m_Context = new ViewContext { InstanceId = record.Id, Session = host.Session, Moniker = new Moniker(record.Moniker), Page = page };
		}

		#region State
		public void SaveStateValue(string name, object value)
		{
			m_Record.Values[name] = value;
		}

		public object GetStateValue(string name)
		{
			object value;
			return m_Record.Values.TryGetValue(name, out value) ? value : null;
		}

		public T GetStateValue<T>(string name)
		{
			object value = GetStateValue(name);
			// A missing value gives default(T). A stored value of another type throws, and for
			// value types the boxed type must match exactly.
			return value == null ? default(T) : (T)value;
		}

		public void ClearStateValue(string name)
		{
			m_Record.Values.Remove(name);
		}

		public ComponentList CompList { get { return m_Record.CompList; } }

		/// <summary>False skips copying bound component values to the window when it is shown.</summary>
		public bool PerformToWindow { get; set; }

		public string DefaultTitle { get; set; }

		protected virtual Result SetDefaultValues()
		{
			PerformToWindow = true;
			return Result.Success;
		}

		protected virtual Result RetrieveStateSettings()
		{
			// A missing or non-bool stored value falls back to true.
			PerformToWindow = GetStateValue("wx:PerformToWindow") as bool? ?? true;
			DefaultTitle = GetStateValue("wx:DefaultTitle") as string;
			return Result.Success;
		}

		protected virtual void SaveStateSettings()
		{
			SaveStateValue("wx:PerformToWindow", PerformToWindow);
			SaveStateValue("wx:DefaultTitle", DefaultTitle);
			// The overload runs after the base values are stored, so overrides of it see them
			// saved.
			SaveStateSettings(false);
		}

		/// <summary>final is true when the applet closes.</summary>
		protected virtual void SaveStateSettings(bool final)
		{
			if (final) ClearStateValue("wx:PerformToWindow");
		}

		protected virtual void CleanUpStateSettings()
		{
			ClearStateValue("wx:DefaultTitle");
			CompList.Clear();
		}

		/// <summary>Runs when a view is first shown; names the view after DefaultTitle when given.</summary>
		protected virtual Result InitialLoad()
		{
			return string.IsNullOrEmpty(DefaultTitle) ? Result.Success : SetViewTabTitle(DefaultTitle);
		}

		public virtual Result InitView()
		{
			return SetViewPage(PageUrl);
		}

		internal Result RunSetDefaultValues() { return SetDefaultValues(); }
		internal void RunRetrieveStateSettings() { RetrieveStateSettings(); }
		internal void RunSaveStateSettings() { SaveStateSettings(); }
		internal virtual Result RunInitialLoad() { return InitialLoad(); }

		internal void RunCleanUp()
		{
			// The final save runs before the cleanup, so overrides still see the components before
			// CompList is cleared.
			SaveStateSettings(true);
			CleanUpStateSettings();
		}
		#endregion

		#region Context
		public ViewContext VContext { get { return m_Context; } }

		public Page Page { get { return m_Context.Page; } }

		/// <summary>
		/// The user is created on first use and then kept for the applet's lifetime.
		/// </summary>
		public Welririx.Core.AccessControl.User CurrentUser { get { return m_User ?? (m_User = new Welririx.Core.AccessControl.User()); } }

		/// <summary>"~/" + namespace without "Welririx.", dots as slashes.</summary>
		public string PagePath { get { return LocalStrings.PagePath(GetType()); } }

		/// <summary>
		/// For example, a class OrderEdit in namespace Welririx.Sales.Orders gives
		/// "~/Sales/Orders/OrderEdit.aspx".
		/// </summary>
		protected virtual string PageUrl { get { return PagePath + "/" + GetType().Name + ".aspx"; } }

		public object NewComponent(string moniker)
		{
			return ServerApplication.NewComponent(moniker, null, CurrentUser);
		}

		public T NewComponent<T>()
		{
			return ServerApplication.NewComponent<T>();
		}

		/// <summary>The value a bind names: a property path after a CompList id, or the CompList component itself.</summary>
		public object GetComponentProperty(string bind)
		{
			// A bind with no dot is a CompList id, and the component itself is returned.
			if (bind.IndexOf('.') < 0) return CompList.GetByID(bind);
			IComponent component = BoundComponent(ref bind);
			return component == null ? null : component.GetProperty(bind);
		}

		/// <summary>The CompList component named by a bind's first segment; bind becomes the rest of the path.</summary>
		internal IComponent BoundComponent(ref string bind)
		{
			int dot = bind.IndexOf('.');
			if (dot < 0) return null;
			IComponent component = CompList.GetByID(bind.Substring(0, dot));
			// For example, "Order.Customer.Name" looks up "Order" and leaves bind as
			// "Customer.Name". The bind is shortened even when no component has that id.
			bind = bind.Substring(dot + 1);
			return component;
		}
		#endregion

		#region Strings
		public Result LoadLocalString(ref string text, string resourceId, params string[] args)
		{
			return LocalStrings.Load(GetType(), resourceId, out text, args);
		}

		public string LoadLocalString(string resourceId)
		{
			string text;
			LocalStrings.Load(GetType(), resourceId, out text);
			return text;
		}

		public string LoadLocalString(string resourceId, Type resourceOwner, params object[] args)
		{
			string text;
			LocalStrings.Load(resourceOwner, resourceId, out text, args);
			return text;
		}

		/// <summary>The text of resourceId; defaultText (or the id when it is empty) when there is none.</summary>
		public string LoadLocalString(string resourceId, string defaultText)
		{
			string text;
			// || binds tighter than ?:, so the loaded text is returned when loading succeeded or
			// defaultText is empty.
			return LocalStrings.Load(GetType(), resourceId, out text).IsSuccess || string.IsNullOrEmpty(defaultText) ? text : defaultText;
		}

		public string LoadContextString(string resourceId, string defaultText)
		{
			return LoadLocalString(resourceId, defaultText);
		}
		#endregion

		#region Views
		internal ViewEntry TopEntry
		{
			// The stack holds every applet's views, so this is the latest entry of this applet,
			// not necessarily the top of the stack.
			get { return m_Host.Stack.LastOrDefault(v => v.AppletId == m_Record.Id); }
		}

		internal string Resolve(string url)
		{
			if (url.StartsWith("~/")) return url;
			// "~/a.aspx" stays as it is, "/Sales/a.aspx" becomes "~/Sales/a.aspx", and "a.aspx"
			// becomes PagePath + "/a.aspx".
			return url.StartsWith("/") ? "~" + url : PagePath + "/" + url;
		}

		/// <summary>Control id -> bind path of the shown view (its page and the user controls swapped into it).</summary>
		internal Dictionary<string, string> Binds()
		{
			Dictionary<string, string> binds = new Dictionary<string, string>();
			ViewEntry view = TopEntry;
			if (view == null) return binds;
			// The page comes first and swapped user controls after it. An id found in several
			// files takes the last file's bind.
			foreach (string url in new[] { view.Url }.Concat(m_Record.Swaps.Values))
			{
				foreach (MarkupControl control in ViewMarkup.Parse(url).Where(c => c.Attributes.ContainsKey("Bind")))
				{
					binds[control.Id] = control.Attributes["Bind"];
				}
			}
			return binds;
		}

		Result ShowView(string url, string title, bool overCurrent)
		{
			ViewEntry top = TopEntry;
			List<ViewEntry> stack = m_Host.Stack;
			// The view is shown afresh and no longer counts among the loaded views.
			m_Record.LoadedViews.Remove(Resolve(url));
			// The page is replaced in place only when this applet's view is the top of the whole
			// stack. Otherwise a new entry is pushed, so another applet's view above it is not
			// overwritten.
			if (top != null && !overCurrent && stack.Last() == top)
			{
				top.Url = Resolve(url);
				// Swapped contents belonged to the replaced page.
				m_Record.Swaps.Clear();
				return Result.Success;
			}
			// The applet's first entry is its base, and closing the base closes the applet in
			// CloseModalView.
			stack.Add(new ViewEntry { AppletId = m_Record.Id, Url = Resolve(url), Title = title ?? DefaultTitle, IsBase = top == null });
			return Result.Success;
		}

		public Result SetViewPage(string pageUrl)
		{
			return ShowView(pageUrl, null, false);
		}

		public Result OpenModalWindow(string pageUrl, int width, int height, string title)
		{
			return ShowView(pageUrl, title, true);
		}

		public Result OpenWindow(string pageUrl, int width, int height)
		{
			return ShowView(pageUrl, null, true);
		}

		public Result SetViewTabTitle(string title)
		{
			ViewEntry top = TopEntry;
			if (top == null) return Result.Error("No view to name.");
			top.Title = title;
			return Result.Success;
		}

		public Result SwapView(string containerId, string ascxUrl)
		{
			CmdSwapView command;
			return SwapView(containerId, ascxUrl, out command);
		}

		/// <summary>Loads a user control into the UserControlContainer containerId; command.Content is the loaded control.</summary>
		public Result SwapView(string containerId, string ascxUrl, out CmdSwapView command)
		{
			string shown;
			// A different control replacing the container's content discards the old content's
			// values. Loading the same url again keeps them.
			if (m_Record.Swaps.TryGetValue(containerId, out shown) && shown != Resolve(ascxUrl)) ForgetView(shown);
			m_Record.Swaps[containerId] = Resolve(ascxUrl);
			command = new CmdSwapView(containerId, Resolve(ascxUrl), ViewMarkup.Load(Page, Resolve(ascxUrl)));
			UserControlContainer container = FindControl(containerId) as UserControlContainer;
			if (container != null) command.Apply(container);
			return ToWindowObjects(command.Content) + Page.AddCommand(command);
		}

		/// <summary>Forgets a view being replaced: the values of its controls, and the contents loaded into its tabs with theirs.</summary>
		void ForgetView(string url)
		{
			foreach (MarkupControl control in ViewMarkup.Parse(url).Where(c => c.Id != null))
			{
				string tab;
				if (control.Type == "TabPage" && m_Record.Swaps.TryGetValue(control.Id, out tab))
				{
					m_Record.Swaps.Remove(control.Id);
					// The tab's entry is removed before recursing, and nested tab contents are
					// forgotten in turn.
					ForgetView(tab);
				}
				m_Record.Controls.Remove(control.Id);
			}
		}

		/// <summary>A grid bound to a collection: a row per item, a column per path of its Columns (after the entity; the first is the row's key), named by the path;
		/// CanAdd/CanEdit/CanDelete as the markup sets them until the applet changes them.</summary>
		internal GridState BoundGrid(string id, System.Collections.IEnumerable items)
		{
			MarkupControl control = new[] { TopEntry.Url }.Concat(m_Record.Swaps.Values).SelectMany(ViewMarkup.Parse).FirstOrDefault(c => c.Id == id);
			string columns;
			if (control == null || !control.Attributes.TryGetValue("Columns", out columns)) return null;
			List<string> paths = columns.Split(',').Select(c => c.Trim()).ToList();
			DataTable table = new DataTable();
			foreach (IComponent item in items)
			{
				// "Order.Id" reads the property "Id". A path without a dot gives IndexOf -1, so
				// the whole path is used.
				object[] values = paths.Select(p => item.GetProperty(p.Substring(p.IndexOf('.') + 1))).ToArray();
				// Column types come from the first item only, with null typed as string. Later
				// items must have values that fit those types.
				for (int i = table.Columns.Count; i < paths.Count; i++) table.Columns.Add(paths[i], values[i] == null ? typeof(string) : values[i].GetType());
				table.Rows.Add(values);
			}
			// With no items, every column is a string column, so the table still has its shape.
			for (int i = table.Columns.Count; i < paths.Count; i++) table.Columns.Add(paths[i], typeof(string));
			// An existing grid state is reused, so CanAdd/CanEdit/CanDelete changed by the applet
			// are not reset from the markup.
			GridState grid = GetControlValue(id) as GridState;
			if (grid == null)
			{
				grid = new GridState(id) { CanAdd = control.Attributes.ContainsKey("CanAdd"), CanEdit = control.Attributes.ContainsKey("CanEdit"), CanDelete = control.Attributes.ContainsKey("CanDelete") };
			}
			grid.AddData(table);
			return grid;
		}

		/// <summary>Shows bound component values in controls of newly loaded content; tab content stays part of the view on later requests.</summary>
		public Result ToWindowObjects(Control content)
		{
			TabPage tab = content.Parent as TabPage;
			// Remembering the tab's content url makes ViewControls, Binds and ForgetView include
			// it on later requests.
			if (tab != null && tab.Url != null) m_Record.Swaps[tab.ID] = tab.Url;
			foreach (MarkupControl control in ViewMarkup.Controls(content))
			{
				string bind;
				// Controls set through SetControlValue keep that value instead of the bound
				// property's.
				if (control.Id != null && control.Attributes.TryGetValue("Bind", out bind) && !m_Record.SetControls.Contains(control.Id))
				{
					// The value is stored even when no control object is found to show it.
					object value = m_Record.Controls[control.Id] = GetComponentProperty(bind);
					IValueControl shown = (m_Detached.ContainsKey(control.Id) ? m_Detached[control.Id] : content.FindControl(control.Id)) as IValueControl;
					if (shown != null) shown.ControlValue = value;
				}
			}
			return Result.Success;
		}

		public Result CallChildApplet(string appletClass, EventDelegate onClosed, params object[] args)
		{
			VisualApplet child;
			return m_Host.Create(appletClass, m_Record.Id, DelegateRef.From(onClosed), args, out child);
		}

		public Result CallChildApplet(VisualDelegate child, string method, object arg)
		{
			return AppletHost.Invoke(m_Host.Load(child.AppletId), method, new[] { arg });
		}

		public IEnumerable<VisualDelegate> ChildDelegates
		{
			get { return m_Host.Children(m_Record.Id).Select(r => new VisualDelegate { AppletId = r.Id, Bind = r.Values.ContainsKey("wx:Bind") ? (string)r.Values["wx:Bind"] : null }).ToList(); }
		}

		/// <summary>Opens a viewer of the record key; the Bind of the control that opened it (VContext.SourceID) is the child's VisualDelegate.Bind.</summary>
		public Result OpenApplet(string appletClass, int key)
		{
			VisualApplet child;
			string bind;
			Result result = m_Host.Create(appletClass, m_Record.Id, null, new object[] { key }, out child);
			// The bind is recorded only when the child exists and the source control has a Bind in
			// the current view.
			if (child != null && VContext.SourceID != null && Binds().TryGetValue(VContext.SourceID, out bind)) child.SaveStateValue("wx:Bind", bind);
			return result;
		}

		/// <summary>A lookup over the given rows; onClosed gets the chosen rows.</summary>
		public Result OpenCustomSearchWindow(EventDelegate onClosed, bool modal, bool multiSelect, string lookupAscx, DataTable data)
		{
			VisualApplet child;
			Result result = m_Host.Create(typeof(Welririx.Search.SearchApplet).FullName, m_Record.Id, DelegateRef.From(onClosed), new object[] { modal, multiSelect, Resolve(lookupAscx) }, out child);
			GridState grid = new GridState(((Welririx.Search.SearchApplet)child).GetGridName());
			grid.AddData(data);
			// The rows go straight into the child's control values under the grid's name, and
			// ToWindowObjects does not load them.
			child.m_Record.Controls[grid.ID] = grid;
			child.SaveStateValue("wx:ReturnGrid", true);
			return result;
		}

		public Result CloseView()
		{
			return CloseModalView();
		}

		/// <summary>Closes this applet's top view. Over its own view: runs the method named by a single string argument.
		/// Its first view: closes the applet and gives the values to the opener's callback (a leading bool before values is dropped).</summary>
		public Result CloseModalView(params object[] returnValues)
		{
			// An explicit null array counts as a single null value.
			object[] values = returnValues ?? new object[] { null };
			ViewEntry top = TopEntry;
			if (top != null && !top.IsBase)
			{
				// The top view and every view stacked after it, of any applet, are removed.
				m_Host.Stack.RemoveRange(m_Host.Stack.IndexOf(top), m_Host.Stack.Count - m_Host.Stack.IndexOf(top));
				m_Record.Swaps.Clear();
				// Only a single string naming a method of this applet is run, and any other values
				// are dropped.
				if (values.Length == 1 && values[0] is string && AppletHost.HasMethod(this, (string)values[0]))
				{
					return AppletHost.Invoke(this, (string)values[0], null);
				}
				return Result.Success;
			}
			// The callback is taken from the record before the applet is closed.
			DelegateRef callback = m_Record.Callback;
			m_Host.Close(this);
			if (callback == null) return Result.Success;
			// For example, (true, row) becomes (row). A lone bool is passed on as it is.
			if (values.Length > 1 && values[0] is bool) values = values.Skip(1).ToArray();
			VisualApplet parent = m_Host.Load(callback.AppletId);
			// The parent sees the control the child was opened from, which SystemPopupClosed
			// writes into.
			if (parent != null) parent.VContext.SourceID = callback.SourceId;
			return AppletHost.Invoke(parent, callback.Method, values);
		}

		/// <summary>Closes this applet and runs methodName on the parent applet parentAppletId (of class parentAppletClass);
		/// with that parent not open, closing returns to the view below, as for any child.</summary>
		public Result CloseModalView(string parentAppletId, string parentAppletClass, string methodName, params object[] args)
		{
			m_Host.Close(this);
			VisualApplet parent = m_Host.Load(parentAppletId);
			// A parent that is no longer open counts as success, leaving the view below shown.
			if (parent == null) return Result.Success;
			if (parent.m_Record.Moniker != parentAppletClass) return Result.Error("Parent applet " + parentAppletClass + " is not open.");
			return AppletHost.Invoke(parent, methodName, args);
		}

		/// <summary>Runs when the window is closed by the user.</summary>
		public virtual Result DefaultCloseRule()
		{
			return CloseModalView();
		}

		/// <summary>Default callback for popups: the chosen row's first value into the control the popup was opened from (SourceID),
		/// and the components' current values shown again.</summary>
		public Result SystemPopupClosed(params object[] info)
		{
			PerformToWindow = true;
			// A Result given as the first value becomes the return value, and no control is set.
			if (info != null && info.Length > 0 && info[0] is Result) return (Result)info[0];
			// A bool first value carries no row, so nothing is written.
			if (info != null && info.Length > 0 && info[0] != null && !(info[0] is bool) && !string.IsNullOrEmpty(VContext.SourceID))
			{
				return SetControlValue(VContext.SourceID, info[0]);
			}
			return Result.Success;
		}
		#endregion

		#region Controls
		/// <summary>Key of the control values matching id: the id itself or a decorated form ending in "_" + id.</summary>
		public string GetDecoratedName(string controlId)
		{
			if (m_Record.Controls.ContainsKey(controlId)) return controlId;
			// Matching works both ways: id "Name" finds key "frm_Name", and id "frm_Name" finds
			// key "Name". With several matches, the first in dictionary order wins.
			string key = m_Record.Controls.Keys.FirstOrDefault(k => k.EndsWith("_" + controlId) || controlId.EndsWith("_" + k));
			if (key != null) return key;
			Control control = FindControl(controlId);
			// The found control's ID may not be a key of the stored values.
			return control == null ? null : control.ID;
		}

		public object GetControlValue(string controlId)
		{
			object value;
			string key = GetDecoratedName(controlId);
			if (key != null && m_Record.Controls.TryGetValue(key, out value)) return value;
			return ControlValue(FindControl(controlId));
		}

		static object ControlValue(Control control)
		{
			IValueControl valued = control as IValueControl;
			// A SearchRange is returned as the control itself, not as a value.
			return control is SearchRange ? control : valued == null ? null : valued.ControlValue;
		}

		public T GetControlValue<T>(string controlId)
		{
			// A null value with a value-type T throws on unboxing.
			return (T)GetControlValue(controlId);
		}

		/// <summary>The value of the control whose id contains partialId; "grid!column" the cell of the grid's edited row.</summary>
		public object GetControlValueContaining(string partialId)
		{
			object value;
			string[] parts = partialId.Split('!');
			// Only exactly one '!' selects a grid cell. Other ids are matched whole.
			if (parts.Length == 2)
			{
				GridState grid = GetControlValueContaining(parts[0]) as GridState;
				return grid == null ? null : grid.EditorCell(parts[1]);
			}
			// This is a substring match, so a short partialId can pick any control containing it.
			string key = m_Record.Controls.Keys.FirstOrDefault(k => k.Contains(partialId) || partialId.EndsWith("_" + k));
			if (key != null && m_Record.Controls.TryGetValue(key, out value)) return value;
			MarkupControl markup = ViewControls().FirstOrDefault(c => c.Id.Contains(partialId) || partialId.EndsWith("_" + c.Id));
			return markup == null ? null : ControlValue(FindControl(markup.Id));
		}

		public T GetControlValueContaining<T>(string partialId)
		{
			return (T)GetControlValueContaining(partialId);
		}

		public object GetControlValContaining(string partialId)
		{
			return GetControlValueContaining(partialId);
		}

		public T GetControlValContaining<T>(string partialId)
		{
			return (T)GetControlValueContaining(partialId);
		}

		public Result SetControlValue(string controlId, object value)
		{
			// An id starting with '!' is not treated as a grid cell.
			if (controlId.IndexOf('!') > 0) return SetControlValueContaining(controlId, value);
			string key = GetDecoratedName(controlId) ?? controlId;
			m_Record.Controls[key] = value;
			m_Record.SetControls.Add(key);
			// Only a detached control is updated here. A live page control gets the value from the
			// stored values.
			IValueControl control = m_Detached.ContainsKey(key) ? m_Detached[key] as IValueControl : null;
			if (control != null) control.ControlValue = value;
			// a read-only box posts nothing back: its bound property takes the value, so the next request shows it again
			MarkupControl markup = ViewControls().FirstOrDefault(c => c.Id == key && c.Attributes.ContainsKey("Bind") && c.Attributes.ContainsKey("ReadOnly"));
			string bind = markup == null ? null : markup.Attributes["Bind"];
			IComponent component = bind == null ? null : BoundComponent(ref bind);
			if (component != null) component.SetProperty(bind, value);
			return Result.Success;
		}

		/// <summary>Sets the control whose id contains partialId; "grid!column" sets that column of the grid's editor row.</summary>
		public Result SetControlValueContaining(string partialId, object value)
		{
			string[] parts = partialId.Split('!');
			string key = m_Record.Controls.Keys.FirstOrDefault(k => k.Contains(parts[0]))
				?? ViewControls().Select(c => c.Id).FirstOrDefault(id => id.Contains(parts[0])) ?? parts[0];
			if (parts.Length == 1) return SetControlValue(key, value);
			GridState grid = GetControlValue(key) as GridState;
			return grid == null ? Result.Error("No grid " + parts[0] + ".") : grid.SetCellValue(GridState.EditorRecord, grid.Columns[parts[1]], value);
		}

		public Result SetControlAttribute(string controlId, string attribute, object value)
		{
			// The attribute is remembered for this view and control even when the control is not
			// found now.
			if (TopEntry != null) m_Record.Attributes[Tuple.Create(TopEntry.Url, controlId, attribute)] = value;
			Control control = FindControl(controlId);
			if (control == null) return Result.Error("No control " + controlId + ".");
			// A writable property is matched ignoring case. Otherwise the value becomes an HTML
			// attribute of a WebControl, and other controls are left unchanged. Convert.ChangeType
			// throws when the value cannot convert.
			System.Reflection.PropertyInfo property = control.GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, attribute, StringComparison.OrdinalIgnoreCase) && p.CanWrite);
			if (property != null) property.SetValue(control, Convert.ChangeType(value, property.PropertyType));
			else if (control is System.Web.UI.WebControls.WebControl) ((System.Web.UI.WebControls.WebControl)control).Attributes[attribute] = Converter.CastToString(value);
			return Result.Success;
		}

		public Result EnableControl(string controlId, bool enabled)
		{
			return SetControlAttribute(controlId, "Enabled", enabled);
		}

		internal IEnumerable<MarkupControl> ViewControls()
		{
			ViewEntry view = TopEntry;
			return view == null ? Enumerable.Empty<MarkupControl>() : new[] { view.Url }.Concat(m_Record.Swaps.Values).SelectMany(ViewMarkup.Parse).Where(c => c.Id != null);
		}

		/// <summary>The page's control; without a page a control built from the view's markup, kept for the request.</summary>
		public Control FindControl(string id)
		{
			Control control;
			// On a live page the control tree is searched. Otherwise a control is built from
			// markup and cached under the requested id.
			if (Page.Host != null && Page.IsLive)
			{
				return KeepGrid(Page.FindControlDeep(id));
			}
			if (m_Detached.TryGetValue(id, out control)) return control;
			MarkupControl markup = ViewControls().FirstOrDefault(c => c.Id == id || id.EndsWith("_" + c.Id));
			if (markup == null) return null;
			control = markup.Create();
			object value;
			// The built control starts with the stored value.
			if (control is IValueControl && m_Record.Controls.TryGetValue(markup.Id, out value)) ((IValueControl)control).ControlValue = value;
			m_Detached[id] = control;
			return KeepGrid(control);
		}

		/// <summary>A grid found shows the applet's grid state, and the state it is given (AddData) lasts as the grid's control value.</summary>
		Control KeepGrid(Control control)
		{
			Grid grid = control as Grid;
			object kept;
			if (grid == null) return control;
			// Stored grid state wins. Otherwise the grid's own state is stored, so data added to
			// it later lasts.
			if (m_Record.Controls.TryGetValue(grid.ID, out kept) && kept is GridState) ((IValueControl)grid).ControlValue = kept;
			else m_Record.Controls[grid.ID] = grid.State;
			return control;
		}

		public T FindControl<T>(string id) where T : Control
		{
			return (T)FindControl(id);
		}
		#endregion

		#region Messages and validation
		public Result OpenMessageBox(string message)
		{
			return Page.AddCommand(new CmdShowMessageBox(message, CmdShowMessageBox.MessageBoxType.Information, CmdShowMessageBox.MessageBoxButton.Ok));
		}

		/// <summary>A question; onClosed gets "Ok" or "Cancel".</summary>
		public Result OpenMessageBox(string message, EventDelegate onClosed, CmdShowMessageBox.MessageBoxButton buttons)
		{
			m_Host.SetMessageBoxCallback(onClosed);
			return Page.AddCommand(new CmdShowMessageBox(message, CmdShowMessageBox.MessageBoxType.Question, buttons));
		}

		public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type)
		{
			return Page.AddCommand(new CmdShowMessageBox(message, type, CmdShowMessageBox.MessageBoxButton.Ok));
		}

		public Result OpenErrorBox(Exception ex)
		{
			return OpenMessageBox(ex.Message, CmdShowMessageBox.MessageBoxType.ErrorDialog);
		}

		public Result OpenErrorBox(Result result)
		{
			return OpenMessageBox(result.Description, CmdShowMessageBox.MessageBoxType.ErrorDialog);
		}

		public Result SetValidationMessage(string controlId, string message)
		{
			return Page.AddCommand(new CmdSetValidationMsg(controlId, message));
		}

		/// <summary>Required controls of the view must have a value; each empty one gets a validation message.</summary>
		public bool ValidatePageControls()
		{
			bool valid = true;
			foreach (MarkupControl control in ViewControls().Where(c => c.Attributes.ContainsKey("Required") && Converter.CastToBool(c.Attributes["Required"])))
			{
				// A value of only whitespace counts as empty.
				if (Converter.CastToString(GetControlValue(control.Id)).Trim().Length == 0)
				{
					valid = false;
					// Every empty required control is marked; the check does not stop at the
					// first.
					SetValidationMessage(control.Id, LoadLocalString("RequiredField", "A value is required."));
				}
			}
			return valid;
		}

		/// <summary>Validates the views of the open child applets.</summary>
		public Result ValidateChildApplets()
		{
			Result result = Result.Success;
			foreach (VisualDelegate child in ChildDelegates)
			{
				VisualApplet applet = m_Host.Load(child.AppletId);
				// Each failing child adds its own error to the combined result.
				if (applet != null && !applet.ValidatePageControls()) result += Result.Error(applet.GetType().Name + " has invalid values.");
			}
			return result;
		}
		#endregion
	}

	/// <summary>Base of popup and child applets.</summary>
	public class ChildVisualApplet : VisualApplet
	{
		public virtual Result InitView(object key)
		{
			return InitView();
		}

		/// <summary>The rows deleted from a grid whose Delete runs no rule.</summary>
		internal Result RunBindDeletedGridRows(GridState grid)
		{
			return BindDeletedGridRows(grid);
		}

		/// <summary>Deletes the components of the grid's deleted rows: each key is the PrimaryKey of a component of the grid's bind.</summary>
		protected virtual Result BindDeletedGridRows(GridState grid)
		{
			Result result = Result.Success;
			if (grid == null || grid.DeletedKeys.Count == 0) return result;
			foreach (object key in grid.DeletedKeys)
			{
				// DataRowCollection.Find needs a primary key on the table. Delete only marks the
				// row as deleted.
				DataRow row = grid.Data == null ? null : grid.Data.Table.Rows.Find(key);
				if (row != null) row.Delete();
			}
			// The keys are cleared so a later call does not delete them again.
			grid.DeletedKeys.Clear();
			return result;
		}
	}

	/// <summary>Base of record viewers: a record by key in tabs, with next/previous.</summary>
	public class InfoViewerApplet : VisualApplet
	{
		public virtual Result InitView(object key)
		{
			return InitView();
		}

		/// <summary>Loads the key into the component registered as componentId.</summary>
		public Result InitInfoViewer(object key, string componentId)
		{
			IComponent component = CompList.GetByID(componentId);
			if (component == null) return Result.Error("No component " + componentId + ".");
			// The id is kept so LoadPrimaryKey and AdjacentKey find the component on later
			// requests.
			SaveStateValue("InfoViewerComponentName", componentId);
			// Clearing first stops the previous record's values from carrying over.
			component.Clear();
			component.PrimaryKey = key;
			return component.LoadByKey();
		}

		/// <summary>Shows another record: the key of the component registered by InitInfoViewer (run on bound child viewers by their parent's next/previous).</summary>
		public Result LoadPrimaryKey(object key)
		{
			return InitInfoViewer(key, GetStateValue("InfoViewerComponentName") as string);
		}

		/// <summary>Loads an .ascx into the tab page tabPageId of the tab pane sourceId and runs InitialLoad(tabPageId).</summary>
		public Result FillTab(string sourceId, string tabPageId, string ascxUrl)
		{
			TabPane pane = FindControl(sourceId) as TabPane;
			// Without the pane, the tab page is searched for by its id alone.
			TabPage page = pane == null ? FindControl(tabPageId) as TabPage : pane.Controls.OfType<TabPage>().FirstOrDefault(p => p.ID == tabPageId);
			if (page == null) return Result.Error("No tab " + tabPageId + ".");
			Result result = page.LoadContent(Resolve(ascxUrl));
			result += ToWindowObjects(page.Content);
			return result + InitialLoad(tabPageId);
		}

		protected virtual Result InitialLoad(string tabId)
		{
			// DefaultTitle wins over the tab id.
			return SetViewTabTitle(DefaultTitle ?? tabId);
		}

		/// <summary>Next button: loads the record of the viewed component's table with the next key (none: the record stays).</summary>
		public Result InfoNext()
		{
			object key = AdjacentKey(true);
			// An empty key leaves the record as it is, but InfoNextButtonClicked still runs with
			// it.
			Result result = Converter.CastToString(key).Length > 0 ? LoadPrimaryKey(key) : Result.Success;
			return result + InfoNextButtonClicked(key, false);
		}

		/// <summary>Previous button: loads the record of the viewed component's table with the previous key (none: the record stays).</summary>
		public Result InfoPrevious()
		{
			object key = AdjacentKey(false);
			Result result = Converter.CastToString(key).Length > 0 ? LoadPrimaryKey(key) : Result.Success;
			return result + InfoPreviousButtonClicked(key, false);
		}

		/// <summary>The key after (before) the viewed record's in its table, keys above 1 only; "" when there is none.</summary>
		object AdjacentKey(bool next)
		{
			Component component = CompList.GetByID(GetStateValue("InfoViewerComponentName") as string) as Component;
			if (component == null) return string.Empty;
			string key = component.Map.KeyColumn;
			Welririx.Core.Data.DBParameterCollection parameters = new Welririx.Core.Data.DBParameterCollection();
			parameters.Add(new Welririx.Core.Data.DBParameter("@key", component.PrimaryKey));
			DataSet rows;
			// MIN of the larger keys gives the next key and MAX of the smaller ones the previous
			// key, excluding 1 and below. For example, with keys 1, 3, 7, 9 and 3 shown, next is 7
			// and there is no previous. Column and table names come from the map, and only the key
			// is a parameter.
			DataServices.ExecSQL(Welririx.Core.Data.DataProvider.Current, "SELECT " + (next ? "MIN(" : "MAX(") + key + ") FROM INVENTORY." + component.Map.Table
				+ " WHERE " + key + (next ? " > " : " < ") + "@key AND " + key + " > 1", parameters, out rows);
			return rows.Tables.Count == 0 || rows.Tables[0].Rows.Count == 0 ? string.Empty : Converter.CastToString(rows.Tables[0].Rows[0][0]);
		}

		/// <summary>Moves to the next record (the next button, InfoNext, has loaded it): remembers the key it was given.</summary>
		public virtual Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			// With windowClosed set, the key is saved and the view is closed.
			SaveStateValue("wx:InfoKey", val);
			return windowClosed ? CloseView() : Result.Success;
		}

		public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			SaveStateValue("wx:InfoKey", val);
			return windowClosed ? CloseView() : Result.Success;
		}
	}
}
