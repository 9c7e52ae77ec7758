using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A control whose value the page posts to the applet and shows back.</summary>
	internal interface IValueControl
	{
		object ControlValue { get; set; }
	}

	/// <summary>Text field with a caption and a display format; Value is typed (DateTime for dates).</summary>
	public class EditBox : TextBox, IValueControl
	{
		public enum TextFormats
		{
			/// <summary>
			/// Aliases share one value, so Formatted == Default and a switch cannot tell them
			/// apart.
			/// </summary>
			Default, Standard = Default, Formatted = Default,
			None, NoFormat = None, NotFormatted = None, NoFormatting = None, Unformatted = None, String = None, Text = None,
			Quantity, Date
		}

		public TextFormats FormatType { get; set; }
		public int DecimalPlaces { get; set; }
		public bool DisableAutoComplete { get; set; }
		public bool DisableSpellCheck { get; set; }
		public bool DisabledCanEdit { get; set; }
		public bool HasPopupButton { get; set; }
		public int LabelOffset { get; set; }
		public string LabelText { get; set; }
		public string Left { get; set; }
		public string Top { get; set; }
		public bool MultiLine { get { return TextMode == TextBoxMode.MultiLine; } set { TextMode = value ? TextBoxMode.MultiLine : TextBoxMode.SingleLine; } }
		public string OnTextChangedRule { get; set; }
		public bool Required { get; set; }

		public object Value
		{
			get
			{
				if (FormatType != TextFormats.Date) return Text;
				DateTime date;
				// Empty or unparseable text yields NullDefault.DateTimeDefault, never null. It is
				// parsed with the current culture.
				return DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ? date : NullDefault.DateTimeDefault;
			}
			set { Text = Format(value, FormatType, DecimalPlaces); }
		}

		object IValueControl.ControlValue { get { return Value; } set { Value = value; } }

		internal static string Format(object value, TextFormats format, int decimals)
		{
			// Dates at or before DateTimeDefault render empty, which round-trips with the getter.
			// Dates ignore the format and the decimals.
			if (value is DateTime) return (DateTime)value <= NullDefault.DateTimeDefault ? string.Empty : ((DateTime)value).ToShortDateString();
			if ((value is double || value is decimal || value is float) && format != TextFormats.None)
			{
				// Quantity with 0 decimals shows two places, e.g. 1234.5 gives "1,234.50"
				// (separators follow the current culture). Default with 0 gives "1,235" for
				// 1234.56.
				return Convert.ToDouble(value).ToString("N" + (format == TextFormats.Quantity && decimals == 0 ? 2 : decimals));
			}
			return Converter.CastToString(value);
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Posts back on change only when a change rule is set.
			AutoPostBack = OnTextChangedRule != null || Attributes["OnChangeRule"] != null;
			if (DisableAutoComplete) Attributes["autocomplete"] = "off";
			if (DisableSpellCheck) Attributes["spellcheck"] = "false";
			if (Left != null) Style["left"] = Left;
			if (Top != null) Style["top"] = Top;
			// Absolute positioning is switched on only when Left or Top is given.
			if (Left != null || Top != null) Style["position"] = "absolute";
			// Browsers do not post disabled inputs. Re-enabling keeps the value posted, and the
			// class gives the disabled look.
			if (DisabledCanEdit && !Enabled)
			{
				Enabled = true;
				CssClass += " wx-disabled";
			}
			base.OnPreRender(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// The caption box is LabelOffset pixels wide. Required fields add " *".
			if (LabelText != null) writer.Write("<label class=\"wx-caption\" style=\"display:inline-block;width:" + LabelOffset + "px\">" + Page.Server.HtmlEncode(LabelText) + (Required ? " *" : "") + "</label>");
			base.Render(writer);
			// The button posts back with the argument "popup".
			if (HasPopupButton) writer.Write("<input type=\"button\" value=\"...\"" + (Enabled ? "" : " disabled=\"disabled\"") + " onclick=\"" + Page.ClientScript.GetPostBackEventReference(this, "popup") + "\" />");
		}
	}

	/// <summary>Text shown with the EditBox formats; a set InfoViewer makes it a link running that applet method (its text posted with it).</summary>
	public class Label : System.Web.UI.WebControls.Label
	{
		public EditBox.TextFormats FormatType { get; set; }
		public string InfoViewer { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			if (InfoViewer == null)
			{
				base.Render(writer);
				return;
			}
			// The argument is InfoViewer, then "$", then the escaped text. EscapeDataString turns
			// any '$' in the text into "%24", so the first '$' always splits the method name from
			// the text.
			writer.Write("<a href=\"javascript:" + Page.ClientScript.GetPostBackEventReference(this, InfoViewer + "$" + Uri.EscapeDataString(System.Web.HttpUtility.JavaScriptStringEncode(Text))) + "\">" + Page.Server.HtmlEncode(Text) + "</a>");
		}
	}

	/// <summary>Comments field holding HTML.</summary>
	public class HTMLComments : TextBox, IValueControl
	{
		public HTMLComments()
		{
			TextMode = TextBoxMode.MultiLine;
		}

		object IValueControl.ControlValue { get { return Text; } set { Text = Converter.CastToString(value); } }
	}

	public class CheckBox : System.Web.UI.WebControls.CheckBox, IValueControl
	{
		object IValueControl.ControlValue { get { return Checked; } set { Checked = Converter.CastToBool(value); } }
	}

	/// <summary>A framed group of controls.</summary>
	public class GroupBox : Panel
	{
		public string Title { get { return GroupingText; } set { GroupingText = value; } }
	}

	/// <summary>An area of a search page.</summary>
	public class GroupArea : Panel
	{
	}

	/// <summary>Layout of a lookup: criteria above the result grid.</summary>
	public class SearchGridLayout : Panel
	{
	}

	/// <summary>Two panes side by side.</summary>
	public class Splitter : Panel
	{
		protected override void OnPreRender(EventArgs e)
		{
			Style["display"] = "flex";
			base.OnPreRender(e);
		}
	}

	/// <summary>Holds the user control SwapView loads into it.</summary>
	public class UserControlContainer : PlaceHolder
	{
	}

	/// <summary>Buttons post back; the page runs their Rule.</summary>
	public class Button : System.Web.UI.WebControls.Button
	{
	}

	public class TextButton : LinkButton
	{
	}

	/// <summary>The window's header: the page title and a Close button running the applet's DefaultCloseRule.</summary>
	public class NavigationBar : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
			Page page = Page as Page;
			writer.Write("<div class=\"wx-navbar\"><b>" + Page.Server.HtmlEncode(page == null ? Page.Title : page.HeaderTitle) + "</b>");
			if (page != null && page.Host != null)
			{
				writer.Write(" <input type=\"button\" value=\"Close\" onclick=\"" + Page.ClientScript.GetPostBackEventReference(this, "DefaultCloseRule") + "\" />");
			}
			writer.Write("</div>");
		}
	}

	/// <summary>Tabs: TabPage children.</summary>
	[ParseChildren(false)]
	public class TabPane : WebControl
	{
	}

	/// <summary>A tab of a TabPane showing a user control of an applet (Moniker) for an action (Method).</summary>
	[ParseChildren(false)]
	public class TabPage : WebControl
	{
		public string AppletId { get; set; }
		public string Moniker { get; set; }
		public string Method { get; set; }
		public string Title { get; set; }
		public Control Content { get; private set; }
		internal string Url { get; private set; }

		public Result LoadContent(string ascxUrl)
		{
			Url = ascxUrl;
			// On the first load Content is null. Removing a fresh, unattached control is then a
			// no-op.
			Controls.Remove(Content ?? new Control());
			Content = ViewMarkup.Load(Page as Page, ascxUrl);
			// The same id on every request lets posted values find their controls.
			Content.ID = ID + "Content";
			Controls.Add(Content);
			return Result.Success;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			string title = System.Web.HttpUtility.HtmlEncode(Title ?? ID);
			// The legend is a link, posting an empty argument, only when Method is set.
			writer.Write("<fieldset class=\"wx-tab\"><legend>" + (Method == null ? title : "<a href=\"javascript:" + Page.ClientScript.GetPostBackEventReference(this, string.Empty) + "\">" + title + "</a>") + "</legend>");
			RenderChildren(writer);
			writer.Write("</fieldset>");
		}
	}

	/// <summary>Text "{0} {1}" whose placeholders are the Labels (its child wx:Label controls and those added to Labels).</summary>
	[ParseChildren(false)]
	public class TextTemplate : WebControl
	{
		readonly List<Label> m_Labels = new List<Label>();

		public TextTemplate() : base(HtmlTextWriterTag.Span)
		{
			AllowInternalLineBreak = true;
		}

		public bool AllowInternalLineBreak { get; set; }
		public string Template { get; set; }
		public List<Label> Labels { get { return m_Labels; } }

		protected override void AddedControl(Control control, int index)
		{
			base.AddedControl(control, index);
			// Labels added in OnPreRender also pass through here. The Contains check keeps each
			// label listed once.
			if (control is Label && !m_Labels.Contains(control)) m_Labels.Add((Label)control);
		}

		/// <summary>Labels given through Labels join the page, so their links render and post.</summary>
		protected override void OnPreRender(EventArgs e)
		{
			// This is a snapshot, because Controls.Add calls AddedControl while the loop runs.
			foreach (Label label in m_Labels.Where(l => l.Parent == null).ToList()) Controls.Add(label);
			base.OnPreRender(e);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Placeholders follow list order: {0} is the first label added. A template naming more
			// placeholders than there are labels makes string.Format throw. Literal braces must be
			// doubled.
			object[] parts = m_Labels.Select(l => (object)RenderText(l)).ToArray();
			string template = Template ?? string.Empty;
			// The replacement runs on the template before formatting, so the labels' own HTML
			// keeps its spaces.
			writer.Write(string.Format(AllowInternalLineBreak ? template : template.Replace(" ", "&nbsp;"), parts));
		}

		static string RenderText(Label label)
		{
			using (System.IO.StringWriter text = new System.IO.StringWriter())
			{
				label.RenderControl(new HtmlTextWriter(text));
				return text.ToString();
			}
		}
	}

	/// <summary>Radio buttons; the value is the chosen item's value.</summary>
	public class RadioButtonArray : RadioButtonList, IValueControl
	{
		/// <summary>A caption of one radio button.</summary>
		public class Choice
		{
			readonly ListItem m_Item;

			internal Choice(ListItem item)
			{
				m_Item = item;
			}

			public string DisplayText { get { return m_Item.Text; } set { m_Item.Text = value; } }
		}

		/// <summary>
		/// A new list of wrappers is built on every call. Setting DisplayText changes the
		/// underlying item.
		/// </summary>
		public List<Choice> Choices { get { return Items.Cast<ListItem>().Select(i => new Choice(i)).ToList(); } }

		/// <summary>
		/// An unknown value makes FindByValue return null, IndexOf gives -1, and the selection is
		/// cleared.
		/// </summary>
		object IValueControl.ControlValue { get { return SelectedValue; } set { SelectedIndex = Items.IndexOf(Items.FindByValue(Converter.CastToString(value))); } }

		protected override void OnPreRender(EventArgs e)
		{
			AutoPostBack = Attributes["OnChangeRule"] != null;
			base.OnPreRender(e);
		}
	}

	/// <summary>A drop-down list; the value is the chosen item's value.</summary>
	public class DropDownBox : DropDownList, IValueControl
	{
		public string DefaultValue { get; set; }

		object IValueControl.ControlValue
		{
			get { return SelectedValue; }
			set { SelectedValue = Converter.CastToString(value); }
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Index 0 counts as unselected, so DefaultValue also replaces an explicit choice of
			// the first item. It applies only if an item with that value exists.
			if (SelectedIndex <= 0 && DefaultValue != null && Items.FindByValue(DefaultValue) != null) SelectedValue = DefaultValue;
			base.OnPreRender(e);
		}
	}

	/// <summary>An item of a DropDownBox.</summary>
	public class DropDownItem
	{
		public DropDownItem(string text, string value, object tag)
		{
			Text = text;
			Value = value;
			Tag = tag;
		}

		public string Text { get; private set; }
		public string Value { get; private set; }
		public object Tag { get; private set; }

		public static implicit operator ListItem(DropDownItem item)
		{
			// Tag does not carry over to the ListItem.
			return new ListItem(item.Text, item.Value);
		}
	}

	/// <summary>From/to pair of search fields: Items[0] the lower, Items[1] the upper bound.</summary>
	public class SearchRange : WebControl
	{
		public SearchRange()
		{
			Controls.Add(new TextBox { ID = "From" });
			Controls.Add(new TextBox { ID = "To" });
		}

		/// <summary>
		/// A new list is built on every call. Index 0 is From and index 1 is To, following the
		/// order they are added.
		/// </summary>
		public IList Items { get { return Controls.Cast<Control>().ToList(); } }
	}

	/// <summary>A node of a Tree.</summary>
	[Serializable]
	public class TreeNodeWeb
	{
		public TreeNodeWeb(string text, string id)
		{
			Text = text;
			Id = id;
			// New nodes start as possibly having children.
			MightHaveChildren = true;
		}

		public string Text { get; private set; }
		public string Id { get; private set; }
		/// <summary>
		/// Set by Tree.AddNode. Top-level nodes need "Root" here to be rendered.
		/// </summary>
		internal string ParentId;
		public string IconUrl { get; set; }
		public bool MightHaveChildren { get; set; }
	}

	/// <summary>A tree's posted value: the node acted on (and the tree's nodes, so a page shown again without view state keeps them).</summary>
	[Serializable]
	public class TreeSelectionState
	{
		public string ActionNodeId { get; internal set; }
		internal List<TreeNodeWeb> Nodes;
	}

	/// <summary>A tree of nodes; clicking a node posts its id (ActionNodeId) and runs the tree's Rule.</summary>
	public class Tree : WebControl, IValueControl
	{
		TreeSelectionState m_Selection = new TreeSelectionState();

		List<TreeNodeWeb> Nodes
		{
			// The list is created on first use and kept in view state, so nodes survive postbacks.
			get { return (List<TreeNodeWeb>)(ViewState["nodes"] ?? (ViewState["nodes"] = new List<TreeNodeWeb>())); }
		}

		object IValueControl.ControlValue
		{
			get
			{
				// The current nodes are attached on each read, so they travel with the posted
				// value.
				m_Selection.Nodes = Nodes;
				return m_Selection;
			}
			set
			{
				// A null value, or one of another type, becomes an empty selection.
				m_Selection = value as TreeSelectionState ?? new TreeSelectionState();
				// Posted nodes fill in only when view state has none. Nodes already in view state
				// take precedence.
				if (m_Selection.Nodes != null && ViewState["nodes"] == null) ViewState["nodes"] = m_Selection.Nodes;
			}
		}

		internal void Select(string nodeId)
		{
			// Nodes are left null here. The getter attaches them again.
			m_Selection = new TreeSelectionState { ActionNodeId = nodeId };
		}

		internal void AddNode(string parentId, TreeNodeWeb node)
		{
			node.ParentId = parentId;
			Nodes.Add(node);
		}

		internal void ResetNode(string nodeId)
		{
			// Descendants are removed depth first, then the direct children. The node itself
			// stays. Ids must form a tree, because a node listed under its own descendant would
			// recurse without end.
			List<string> gone = Nodes.Where(n => n.ParentId == nodeId).Select(n => n.Id).ToList();
			foreach (string id in gone) ResetNode(id);
			Nodes.RemoveAll(n => n.ParentId == nodeId);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Rendering starts from nodes whose parent is "Root".
			RenderLevel(writer, "Root");
		}

		void RenderLevel(HtmlTextWriter writer, string parentId)
		{
			writer.Write("<ul>");
			foreach (TreeNodeWeb node in Nodes.Where(n => n.ParentId == parentId))
			{
				// An IconUrl of "none" means no icon, the same as null.
				writer.Write("<li>" + (node.IconUrl != null && node.IconUrl != "none" ? "<img src=\"" + node.IconUrl + "\" />" : "")
					+ "<a href=\"javascript:" + Page.ClientScript.GetPostBackEventReference(this, node.Id) + "\">" + System.Web.HttpUtility.HtmlEncode(node.Text) + "</a>");
				RenderLevel(writer, node.Id);
				writer.Write("</li>");
			}
			writer.Write("</ul>");
		}
	}
}
