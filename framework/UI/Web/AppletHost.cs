using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>One shown view: a page (or lookup .ascx) of an applet; the session keeps a stack of them.</summary>
	[Serializable]
	public class ViewEntry
	{
		public string AppletId { get; internal set; }
		public string Url { get; internal set; }
		public string Title { get; internal set; }
		internal bool IsBase;
	}

	/// <summary>What a page must show after a request.</summary>
	public class ViewResult
	{
		public Result Result { get; internal set; }
		/// <summary>The view on top of the stack (null when every applet closed).</summary>
		public ViewEntry View { get; internal set; }
		public IList<ViewEntry> Stack { get; internal set; }
		public IList<PageCommand> Commands { get; internal set; }
		/// <summary>Control values of the shown applet (filled by Show).</summary>
		public IDictionary<string, object> Controls { get; internal set; }
		public string AppletId { get { return View == null ? null : View.AppletId; } }
	}

	/// <summary>A callback kept by applet id and method name so it survives requests.</summary>
	[Serializable]
	internal class DelegateRef
	{
		internal string AppletId;
		internal string Method;
		/// <summary>The control that raised the opening rule: the callback runs with it as VContext.SourceID.</summary>
		internal string SourceId;

		internal static DelegateRef From(EventDelegate del)
		{
			VisualApplet target = del == null ? null : del.Target as VisualApplet;
			// Keeps the applet id and method name rather than the delegate, so the session can
			// hold it; a target that is not a VisualApplet gives null.
			return target == null ? null : new DelegateRef { AppletId = target.VContext.InstanceId, Method = del.Method.Name, SourceId = target.VContext.SourceID };
		}
	}

	/// <summary>What lasts of an applet between requests.</summary>
	internal class AppletRecord
	{
		internal string Id;
		internal string Moniker;
		internal string ParentId;
		internal DelegateRef Callback;
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		internal readonly ComponentList CompList = new ComponentList();
		internal readonly Dictionary<string, object> Controls = new Dictionary<string, object>();
		internal readonly HashSet<string> SetControls = new HashSet<string>();
		internal readonly Dictionary<string, string> Swaps = new Dictionary<string, string>();
		internal readonly HashSet<string> LoadedViews = new HashSet<string>();
		/// <summary>Controls the applet added to a view's containers when it was first shown (container id, control), by view url: made again on each request.</summary>
		internal readonly Dictionary<string, List<KeyValuePair<string, System.Web.UI.Control>>> Added = new Dictionary<string, List<KeyValuePair<string, System.Web.UI.Control>>>();
		/// <summary>Items of the view's drop-down lists (by control id), given back to them when the page shows the view again without its view state.</summary>
		internal readonly Dictionary<string, List<System.Web.UI.WebControls.ListItem>> Lists = new Dictionary<string, List<System.Web.UI.WebControls.ListItem>>();
		/// <summary>Attributes the applet set on controls (view url, control id, attribute): given to them again whenever the view shows (a page made anew after a popup).</summary>
		internal readonly Dictionary<Tuple<string, string, string>, object> Attributes = new Dictionary<Tuple<string, string, string>, object>();
		/// <summary>The last shown or hidden state the applet gave each button command (by its id), given again to a page showing the view without its view state (after a popup).</summary>
		internal readonly Dictionary<string, CmdSetActionButtonCommandsVisibility> Visibility = new Dictionary<string, CmdSetActionButtonCommandsVisibility>();
	}

	/// <summary>Runs applets for a session without needing a web server: open by moniker, show a view, run a rule.</summary>
	public class AppletHost
	{
		const string Prefix = "wx:applet:";
		readonly IDictionary m_Session;
		/// <summary>
		/// Applets made by this host; Load reuses them, so one request works on one instance per
		/// applet.
		/// </summary>
		readonly Dictionary<string, VisualApplet> m_Loaded = new Dictionary<string, VisualApplet>();
		/// <summary>
		/// Load refuses these ids from then on, even if asked for again.
		/// </summary>
		readonly HashSet<string> m_Closed = new HashSet<string>();

		/// <param name="session">the session store (a Hashtable kept in the ASP.NET session, see Page.SessionHost, or any dictionary)</param>
		/// <param name="webRoot">physical web folder when not hosted (tests); null under ASP.NET</param>
		public AppletHost(IDictionary session, string webRoot)
		{
			m_Session = session;
			if (webRoot != null) ServerApplication.SetRoot(webRoot);
		}

		public IDictionary Session { get { return m_Session; } }

		internal Page Page { get; set; }

		internal List<ViewEntry> Stack
		{
			get
			{
				List<ViewEntry> stack = m_Session["wx:views"] as List<ViewEntry>;
				if (stack == null) m_Session["wx:views"] = stack = new List<ViewEntry>();
				return stack;
			}
		}

		internal List<PageCommand> Commands
		{
			get
			{
				// Commands pile up over Open and Run; only Show clears them, after returning them.
				List<PageCommand> commands = m_Session["wx:commands"] as List<PageCommand>;
				if (commands == null) m_Session["wx:commands"] = commands = new List<PageCommand>();
				return commands;
			}
		}

		/// <summary>Creates the applet named by moniker: SetDefaultValues, the InitView that fits args, SaveStateSettings.</summary>
		public ViewResult Open(string moniker, params object[] args)
		{
			VisualApplet applet;
			Result result = Create(moniker, null, null, args, out applet);
			return Finish(result);
		}

		/// <summary>Shows the top view: InitialLoad when first shown, component values to the window; returns the control values.</summary>
		public ViewResult Show(string appletId)
		{
			Result result = Result.Success;
			VisualApplet applet = Load(appletId);
			if (applet == null) return Finish(Result.Error("Applet " + appletId + " is closed."));
			ViewEntry view = applet.TopEntry;
			// Add is false once the view has loaded, so InitialLoad runs once per view url per
			// applet.
			if (view != null && applet.Record.LoadedViews.Add(view.Url))
			{
				// The controls before InitialLoad, so those it creates can be told apart; only
				// with a live page.
				List<System.Web.UI.Control> before = Page != null && Page.IsLive ? Page.AllControls().ToList() : null;
				result += applet.RunInitialLoad();
				if (applet is InfoViewerApplet) result += RunTab(applet, null);
				if (before != null)
				{
					// Keeps only the top of each new subtree: a new control with an id whose
					// parent has an id and existed before.
					applet.Record.Added[view.Url] = Page.AllControls().Where(c => c.ID != null && c.Parent != null && c.Parent.ID != null && before.Contains(c.Parent) && !before.Contains(c))
						.Select(c => new KeyValuePair<string, System.Web.UI.Control>(c.Parent.ID, c)).ToList();
				}
			}
			// Attributes are set again on every Show, since a page made anew has lost them.
			foreach (KeyValuePair<Tuple<string, string, string>, object> kept in applet.Record.Attributes.Where(a => view != null && a.Key.Item1 == view.Url).ToList())
			{
				applet.SetControlAttribute(kept.Key.Item2, kept.Key.Item3, kept.Value);
			}
			if (applet.PerformToWindow)
			{
				foreach (KeyValuePair<string, string> bind in applet.Binds())
				{
					object value = applet.GetComponentProperty(bind.Value);
					if (value is IComponentCollection) value = applet.BoundGrid(bind.Key, (IEnumerable)value);
					// A value the applet itself set on a control since the last Show beats the
					// bound component's.
					if (!applet.Record.SetControls.Contains(bind.Key)) applet.Record.Controls[bind.Key] = value;
				}
			}
			applet.Record.SetControls.Clear();
			// The latest visibility of each button is remembered; every remembered one not queued
			// is queued again.
			foreach (CmdSetActionButtonCommandsVisibility command in Commands.OfType<CmdSetActionButtonCommandsVisibility>().ToList()) applet.Record.Visibility[command.CommandId] = command;
			Commands.AddRange(applet.Record.Visibility.Values.Except(Commands).ToList());
			ViewResult shown = Finish(result);
			shown.Controls = new Dictionary<string, object>(applet.Record.Controls);
			// Cleared only after Finish has copied them into the result.
			Commands.Clear();
			return shown;
		}

		/// <summary>Runs a rule (public method) of an applet after writing the posted values into its controls and bound components (a lookup's criteria only into its controls).</summary>
		public ViewResult Run(string appletId, string rule, IDictionary<string, object> posted, string sourceId)
		{
			VisualApplet applet = Load(appletId);
			if (applet == null) return Finish(Result.Error("Applet " + appletId + " is closed."));
			Result result = Result.Success;
			Dictionary<string, string> binds = applet.Binds();
			foreach (KeyValuePair<string, object> value in posted ?? new Dictionary<string, object>())
			{
				string bind;
				object shown = value.Value;
				// Grid states and values posted to a search applet go only into the controls.
				if (binds.TryGetValue(value.Key, out bind) && !(value.Value is GridState) && !(applet is Welririx.Search.SearchApplet))
				{
					// bind is passed by ref; SetProperty gets the path BoundComponent leaves in
					// it.
					IComponent component = applet.BoundComponent(ref bind);
					if (component != null)
					{
						result += component.SetProperty(bind, value.Value);
						// The control keeps what the component holds after SetProperty, not the
						// raw posted value.
						shown = component.GetProperty(bind);
					}
				}
				applet.Record.Controls[value.Key] = shown;
			}
			applet.VContext.SourceID = sourceId;
			// Deleted grid rows are handled only for a ChildVisualApplet posted without a rule.
			foreach (GridState deleted in posted == null || rule != null || !(applet is ChildVisualApplet) ? new GridState[0] : posted.Values.OfType<GridState>().Where(g => g.DeletedKeys.Count > 0).ToArray())
			{
				result += ((ChildVisualApplet)applet).RunBindDeletedGridRows(deleted);
			}
			// A failed write skips the rule.
			if (result.IsSuccess && rule != null) result += RunRule(applet, rule, RowArguments(applet, rule, sourceId));
			return Finish(result);
		}

		/// <summary>Runs a rule; a refusal it returns that no message box, validation message or new view of the request shows goes to the page's message box.</summary>
		Result RunRule(VisualApplet applet, string rule, object[] args)
		{
			int commands = Commands.Count;
			List<ViewEntry> views = Stack.ToList();
			Result result = Invoke(applet, rule, args);
			// The box opens only when the rule queued no message box or validation message and the
			// top view was already on the stack; with every view closed, none opens.
			if (!result.IsSuccess && !Commands.Skip(commands).Any(c => c is CmdShowMessageBox || c is CmdSetValidationMsg) && views.Contains(Stack.LastOrDefault())) applet.OpenErrorBox(result);
			return result;
		}

		/// <summary>A rule with one parameter run by a grid row gets the row's cell of the column its parameter names (OpenSerialLotPartInfo(object StkKey));
		/// a params rule gets the row's key (OnEditPartReceipts(params object[] key)).</summary>
		static object[] RowArguments(VisualApplet applet, string rule, string sourceId)
		{
			GridState grid = sourceId == null ? null : applet.GetControlValue(sourceId) as GridState;
			// Only with selected rows; among one-parameter overloads a params object[] one is
			// taken first.
			ParameterInfo parameter = grid == null || grid.SelectedRows.Count == 0 ? null : applet.GetType().GetMethods()
				.Where(m => m.Name == rule && m.GetParameters().Length == 1).Select(m => m.GetParameters()[0]).OrderBy(p => p.ParameterType != typeof(object[])).FirstOrDefault();
			if (parameter == null) return null;
			if (parameter.ParameterType == typeof(object[])) return new[] { grid.SelectedKey };
			// The cell of the column named like the parameter: parameter StkKey reads column
			// "StkKey".
			GridState.GridCell cell = grid.SelectedRows[0].Cells[parameter.Name];
			return cell == null ? null : new[] { cell.Value };
		}

		/// <summary>Runs the Method of a tab page of the shown view with the tab's id (its TabPane as VContext.SourceID): the tab chosen, or the first when none is.</summary>
		public ViewResult ShowTab(string appletId, string tabPageId)
		{
			VisualApplet applet = Load(appletId);
			return Finish(applet == null ? Result.Error("Applet " + appletId + " is closed.") : RunTab(applet, tabPageId));
		}

		static Result RunTab(VisualApplet applet, string tabPageId)
		{
			// With no tab id, the first TabPane holding a tab with a Method; First below cannot
			// fail, since the pane was chosen by the same test.
			MarkupControl pane = ViewMarkup.Parse(applet.TopEntry.Url).FirstOrDefault(c => c.Type == "TabPane" && c.Children.Any(t => t.Id == tabPageId || tabPageId == null && t.Attributes.ContainsKey("Method")));
			MarkupControl tab = pane == null ? null : pane.Children.First(t => t.Id == tabPageId || tabPageId == null && t.Attributes.ContainsKey("Method"));
			if (tab == null || !tab.Attributes.ContainsKey("Method")) return Result.Success;
			// The pane, not the tab, becomes the SourceID; the tab id goes as the argument.
			applet.VContext.SourceID = pane.Id;
			return Invoke(applet, tab.Attributes["Method"], new object[] { tab.Id });
		}

		/// <summary>Answers the pending message box ("Ok" or "Cancel"): runs its callback.</summary>
		public ViewResult Answer(string answer)
		{
			DelegateRef callback = m_Session["wx:msgbox"] as DelegateRef;
			// Removed before the callback runs, so a box the callback opens is kept and each box
			// is answered once.
			m_Session.Remove("wx:msgbox");
			VisualApplet applet = callback == null ? null : Load(callback.AppletId);
			if (applet != null) applet.VContext.SourceID = callback.SourceId;
			Result result = callback == null ? Result.Success : Invoke(applet, callback.Method, new object[] { answer });
			return Finish(result);
		}

		internal void SetMessageBoxCallback(EventDelegate onClosed)
		{
			m_Session["wx:msgbox"] = DelegateRef.From(onClosed);
		}

		internal Result Create(string moniker, string parentId, DelegateRef callback, object[] args, out VisualApplet applet)
		{
			applet = null;
			Type type = ServerApplication.FindType(moniker);
			if (type == null || !typeof(VisualApplet).IsAssignableFrom(type)) return Result.Error("No applet class " + moniker + ".");
			// An applet's id starts with its class: callers handed a parent's id read the class from it (id.Split(':')[0]).
			AppletRecord record = new AppletRecord { Id = moniker + ":" + Guid.NewGuid().ToString("N"), Moniker = moniker, ParentId = parentId, Callback = callback };
			// Stored before SetDefaultValues and InitView run, so Load and Children find the
			// record meanwhile.
			m_Session[Prefix + record.Id] = record;
			applet = Attach((VisualApplet)Activator.CreateInstance(type), record);
			Result result = applet.RunSetDefaultValues();
			// InitView runs even when SetDefaultValues failed; both results are combined.
			return result + InitView(applet, args ?? new object[0]);
		}

		internal VisualApplet Load(string appletId)
		{
			VisualApplet applet;
			if (appletId == null || m_Closed.Contains(appletId)) return null;
			if (m_Loaded.TryGetValue(appletId, out applet)) return applet;
			AppletRecord record = m_Session[Prefix + appletId] as AppletRecord;
			if (record == null) return null;
			applet = Attach((VisualApplet)Activator.CreateInstance(ServerApplication.FindType(record.Moniker)), record);
			applet.RunRetrieveStateSettings();
			return applet;
		}

		internal IEnumerable<AppletRecord> Children(string parentId)
		{
			// A copy, so Close can remove records from the session while the caller loops.
			return m_Session.Values.OfType<AppletRecord>().Where(r => r.ParentId == parentId).ToList();
		}

		VisualApplet Attach(VisualApplet applet, AppletRecord record)
		{
			applet.Attach(this, record);
			m_Loaded[record.Id] = applet;
			return applet;
		}

		/// <summary>Removes an applet, its views and its children's.</summary>
		internal void Close(VisualApplet applet)
		{
			foreach (AppletRecord child in Children(applet.Record.Id))
			{
				// Children close first, depth first, each running its own CleanUp.
				VisualApplet loaded = Load(child.Id);
				if (loaded != null) Close(loaded);
			}
			applet.RunCleanUp();
			Stack.RemoveAll(v => v.AppletId == applet.Record.Id);
			m_Session.Remove(Prefix + applet.Record.Id);
			m_Closed.Add(applet.Record.Id);
			m_Loaded.Remove(applet.Record.Id);
		}

		ViewResult Finish(Result result)
		{
			// Every applet used by this host saves its state; closed ones are out of m_Loaded.
			foreach (VisualApplet applet in m_Loaded.Values.ToList())
			{
				applet.RunSaveStateSettings();
			}
			List<ViewEntry> stack = Stack;
			return new ViewResult { Result = result, Stack = stack.ToList(), View = stack.LastOrDefault(), Commands = Commands.ToList() };
		}

		/// <summary>Calls the InitView overload whose parameters fit args best.</summary>
		internal static Result InitView(VisualApplet applet, object[] args)
		{
			MethodInfo best = null;
			object[] bestArgs = null;
			int bestScore = -1;
			foreach (MethodInfo method in applet.GetType().GetMethods().Where(m => m.Name == "InitView"))
			{
				object[] converted;
				int score = Fit(method.GetParameters(), args, out converted);
				// Strictly higher: on a tie the overload found first keeps its place.
				if (score > bestScore)
				{
					best = method;
					bestArgs = converted;
					bestScore = score;
				}
			}
			if (best == null) return Result.Error(applet.GetType().Name + " has no InitView for " + args.Length + " arguments.");
			return (Result)best.Invoke(applet, bestArgs);
		}

		static int Fit(ParameterInfo[] parameters, object[] args, out object[] converted)
		{
			converted = new object[parameters.Length];
			// A params object[] overload scores 0, so it wins only when no other overload fits.
			if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]) && parameters[0].IsDefined(typeof(ParamArrayAttribute), false))
			{
				converted[0] = args;
				return 0;
			}
			if (parameters.Length != args.Length) return -1;
			// Args ("12", 5) give InitView(string, int) 1 + 3 + 3 = 7 and InitView(int, object) 1
			// + 0 + 1 = 2, with "12" converted to 12.
			int score = 1;
			for (int i = 0; i < args.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				if (args[i] == null)
				{
					if (type.IsValueType) return -1;
				}
				else if (args[i].GetType() == type)
				{
					score += 3;
				}
				else if (type.IsInstanceOfType(args[i]))
				{
					score += type == typeof(object) ? 1 : 2;
				}
				else if (args[i] is string && typeof(IConvertible).IsAssignableFrom(type))
				{
					try
					{
						converted[i] = Convert.ChangeType(args[i], type);
						// Skips the copy below so the converted value stays.
						continue;
					}
					catch (FormatException)
					{
						return -1;
					}
				}
				else
				{
					return -1;
				}
				converted[i] = args[i];
			}
			return score;
		}

		/// <summary>Runs a public method by name; a params object[] method gets args, a parameterless one nothing, others args (null each when none are given).</summary>
		internal static Result Invoke(VisualApplet applet, string method, object[] args)
		{
			if (applet == null) return Result.Error("The applet of " + method + " is closed.");
			MethodInfo info = applet.GetType().GetMethods().Where(m => m.Name == method)
				.OrderBy(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(object[]) ? 0 : 1).FirstOrDefault();
			if (info == null) return Result.Error(applet.GetType().Name + " has no rule " + method + ".");
			ParameterInfo[] parameters = info.GetParameters();
			object[] call = parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]) ? new object[] { args ?? new object[0] }
				: parameters.Length == 0 ? new object[0] : args ?? new object[parameters.Length];
			try
			{
				object value = info.Invoke(applet, call);
				// A void method, or one returning no Result, counts as success.
				return value as Result ?? Result.Success;
			}
			catch (TargetInvocationException ex)
			{
				// An exception thrown by the rule shows the error box and comes back as a failed
				// Result.
				applet.OpenErrorBox(ex.InnerException);
				return new Result(ex.InnerException);
			}
		}

		internal static bool HasMethod(VisualApplet applet, string name)
		{
			return applet.GetType().GetMethods().Any(m => m.Name == name);
		}
	}
}
