using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A framework control declared in a view's markup: &lt;wx:Type id="..." Bind="..." Rule="..." /&gt;.</summary>
	internal class MarkupControl
	{
		internal string Type;
		internal string Id;
		internal Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		internal List<MarkupControl> Children = new List<MarkupControl>();

		/// <summary>A detached control of the declared type with the declared properties.</summary>
		internal Control Create()
		{
			// Types are looked up by name in this assembly only. An unknown type becomes a plain
			// Control, which is no IAttributeAccessor, so attributes it has no property for are
			// lost.
			Type type = typeof(MarkupControl).Assembly.GetType("Welririx.UI.Web.Controls." + Type);
			Control control = type == null ? new Control() : (Control)Activator.CreateInstance(type);
			foreach (KeyValuePair<string, string> attribute in Attributes)
			{
				// Property names match ignoring case. Attributes without a string-settable
				// property, such as Bind and Rule, go to the control's attributes.
				PropertyDescriptor property = TypeDescriptor.GetProperties(control).Find(attribute.Key, true);
				if (property != null && !property.IsReadOnly && property.Converter.CanConvertFrom(typeof(string)))
				{
					// The invariant culture reads "1.5" the same whatever the server culture is.
					// Text the converter rejects throws.
					property.SetValue(control, property.Converter.ConvertFromInvariantString(attribute.Value));
				}
				else if (control is IAttributeAccessor)
				{
					((IAttributeAccessor)control).SetAttribute(attribute.Key, attribute.Value);
				}
			}
			foreach (MarkupControl child in Children)
			{
				// ListItem children become items of the list, not child controls.
				if (control is ListControl && child.Type == "ListItem")
				{
					string text, value;
					child.Attributes.TryGetValue("Text", out text);
					child.Attributes.TryGetValue("Value", out value);
					((ListControl)control).Items.Add(new ListItem(text, value));
					continue;
				}
				control.Controls.Add(child.Create());
			}
			return control;
		}
	}

	/// <summary>A user control built from markup without a page: like the loaded control, a naming container that FindControl searches.</summary>
	internal class MarkupRoot : Control, INamingContainer
	{
	}

	/// <summary>Reads the wx: controls of .aspx/.ascx files (binds, rules and types of a view without a page), and the asp:ListItem items of list controls.</summary>
	internal static class ViewMarkup
	{
		/// <summary>
		/// Matches only wx: tags and asp:ListItem, with quoted attribute values. Group 1 is "/" for
		/// a closing tag, and group 4 is "/" for a self-closing one.
		/// </summary>
		static readonly Regex s_Tag = new Regex(@"<(/?)(?:wx:|asp:(?=ListItem))(\w+)((?:\s+[\w:.-]+\s*=\s*(?:""[^""]*""|'[^']*'))*)\s*(/?)>", RegexOptions.Compiled);
		static readonly Regex s_Attribute = new Regex(@"([\w:.-]+)\s*=\s*(?:""([^""]*)""|'([^']*)')", RegexOptions.Compiled);
		static readonly Dictionary<string, List<MarkupControl>> s_Cache = new Dictionary<string, List<MarkupControl>>();

		/// <summary>Top-level controls of the file at an application path ("~/Inventory/x.aspx").</summary>
		internal static List<MarkupControl> Roots(string url)
		{
			string file = ServerApplication.MapPath(url);
			// Results are cached per physical file for the life of the process. Later edits to a
			// file are not read again.
			lock (s_Cache)
			{
				List<MarkupControl> roots;
				if (s_Cache.TryGetValue(file, out roots)) return roots;
				roots = new List<MarkupControl>();
				Stack<MarkupControl> open = new Stack<MarkupControl>();
				// A missing file gives no controls, and that empty result is cached too.
				string markup = File.Exists(file) ? File.ReadAllText(file) : string.Empty;
				foreach (Match match in s_Tag.Matches(markup))
				{
					if (match.Groups[1].Value == "/")
					{
						// Any closing tag pops, whatever its name. A closing tag with nothing open
						// is ignored.
						if (open.Count > 0) open.Pop();
						continue;
					}
					MarkupControl control = new MarkupControl { Type = match.Groups[2].Value };
					foreach (Match attribute in s_Attribute.Matches(match.Groups[3].Value))
					{
						// Group 2 holds a double-quoted value, group 3 a single-quoted one.
						control.Attributes[attribute.Groups[1].Value] = attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Value;
					}
					control.Attributes.Remove("runat");
					string id;
					if (control.Attributes.TryGetValue("id", out id)) control.Id = id;
					(open.Count > 0 ? open.Peek().Children : roots).Add(control);
					// a list item's text may be written as its content
					if (control.Type == "ListItem" && match.Groups[4].Value != "/" && !control.Attributes.ContainsKey("Text")) control.Attributes["Text"] = markup.Substring(match.Index + match.Length).Split('<')[0].Trim();
					// Only open tags can take children.
					if (match.Groups[4].Value != "/") open.Push(control);
				}
				// The cached lists are shared between callers. Create builds new controls on each
				// call, so they can be changed freely.
				s_Cache[file] = roots;
				return roots;
			}
		}

		/// <summary>All controls of the file, nested ones included.</summary>
		internal static IEnumerable<MarkupControl> Parse(string url)
		{
			return Flatten(Roots(url));
		}

		static IEnumerable<MarkupControl> Flatten(IEnumerable<MarkupControl> controls)
		{
			return controls.SelectMany(c => new[] { c }.Concat(Flatten(c.Children)));
		}

		/// <summary>Loads a user control: through the page when it is live, else built from its markup.</summary>
		internal static Control Load(Page page, string url)
		{
			if (page != null && page.IsLive) return page.LoadControl(url);
			Control root = new MarkupRoot();
			foreach (MarkupControl control in Roots(url))
			{
				root.Controls.Add(control.Create());
			}
			return root;
		}

		/// <summary>The wx: controls of a loaded control tree, described like markup.</summary>
		internal static IEnumerable<MarkupControl> Controls(Control content)
		{
			foreach (Control control in content.Controls)
			{
				System.Web.UI.WebControls.WebControl web = control as System.Web.UI.WebControls.WebControl;
				// Only controls with an ID and a Bind attribute are described, but the search
				// still goes into every child.
				if (control.ID != null && web != null && web.Attributes["Bind"] != null)
				{
					MarkupControl markup = new MarkupControl { Id = control.ID, Type = control.GetType().Name };
					markup.Attributes["Bind"] = web.Attributes["Bind"];
					yield return markup;
				}
				foreach (MarkupControl child in Controls(control)) yield return child;
			}
		}
	}
}
