/*
 * Holds commands an applet asks of the page. Each command keeps ids and values, and its Apply
 * searches the whole page for the target control by id and changes it. Commands that look up a
 * control do nothing when none matches, except CmdSetValidationMsg, which shows its message in a
 * box instead. Every command is serializable except CmdSwapView, which carries a loaded control.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>Something an applet asks of the page; applied when the page renders.</summary>
	[Serializable]
	public abstract class PageCommand
	{
		internal abstract void Apply(Page page);
	}

	/// <summary>A message beside a control ("grid!column" shows it at the grid).</summary>
	[Serializable]
	public class CmdSetValidationMsg : PageCommand
	{
		public CmdSetValidationMsg(string controlId, string message)
		{
			ControlId = controlId;
			Message = message;
		}

		public string ControlId { get; private set; }
		public string Message { get; private set; }

		internal override void Apply(Page page)
		{
			// Only the text before the first '!' is looked up, so "grid!column" searches for
			// "grid", and an id with no '!' is used whole.
			Control control = page.FindControlDeep(ControlId.Split('!')[0]);
			// The message is HTML-encoded, so its text is shown as plain text inside the red span
			// and adds no markup.
			Literal text = new Literal { Text = "<span class=\"wx-validation\" style=\"color:red\">" + page.Server.HtmlEncode(Message) + "</span>" };
			// The span goes right after the control in its parent's collection, added later
			// through AfterSave rather than at once.
			if (control != null) page.AfterSave(() => control.Parent.Controls.AddAt(control.Parent.Controls.IndexOf(control) + 1, text));
			else page.ShowMessage(Message, CmdShowMessageBox.MessageBoxButton.Ok);
		}
	}

	[Serializable]
	public class CmdSetFocus : PageCommand
	{
		public CmdSetFocus(string controlId)
		{
			ControlId = controlId;
		}

		public string ControlId { get; private set; }

		internal override void Apply(Page page)
		{
			Control control = page.FindControlDeep(ControlId);
			if (control != null) page.SetFocus(control);
		}
	}

	/// <summary>Shows or hides a button and one of its commands (a control with that id).</summary>
	[Serializable]
	public class CmdSetActionButtonCommandsVisibility : PageCommand
	{
		public CmdSetActionButtonCommandsVisibility(string buttonId, bool buttonVisible, string commandId, bool commandVisible)
		{
			ButtonId = buttonId;
			ButtonVisible = buttonVisible;
			CommandId = commandId;
			CommandVisible = commandVisible;
		}

		public string ButtonId { get; private set; }
		public bool ButtonVisible { get; private set; }
		public string CommandId { get; private set; }
		public bool CommandVisible { get; private set; }

		internal override void Apply(Page page)
		{
			Control button = page.FindControlDeep(ButtonId);
			// The two lookups are independent, so a missing button does not stop the command's
			// visibility from being set, and the reverse.
			Control command = page.FindControlDeep(CommandId);
			if (button != null) button.Visible = ButtonVisible;
			if (command != null) command.Visible = CommandVisible;
		}
	}

	/// <summary>Tells the user the record was saved.</summary>
	[Serializable]
	public class CmdUpdateRecordSuccess : PageCommand
	{
		internal override void Apply(Page page)
		{
			page.ShowMessage("The record was saved.", CmdShowMessageBox.MessageBoxButton.Ok);
		}
	}

	[Serializable]
	public class CmdResetNode : PageCommand
	{
		public CmdResetNode(string treeId, string nodeId)
		{
			TreeId = treeId;
			NodeId = nodeId;
		}

		public string TreeId { get; private set; }
		public string NodeId { get; private set; }

		internal override void Apply(Page page)
		{
			Tree tree = page.FindControlDeep(TreeId) as Tree;
			// Tree.ResetNode removes every descendant of the node recursively but keeps the node
			// itself, so its children can be added again.
			if (tree != null) tree.ResetNode(NodeId);
		}
	}

	[Serializable]
	public class CmdAddTreeNode : PageCommand
	{
		public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node)
		{
			TreeId = treeId;
			ParentNodeId = parentNodeId;
			Node = node;
		}

		public string TreeId { get; private set; }
		public string ParentNodeId { get; private set; }
		public TreeNodeWeb Node { get; private set; }

		internal override void Apply(Page page)
		{
			Tree tree = page.FindControlDeep(TreeId) as Tree;
			// AddNode stamps ParentNodeId onto the node and appends it to the tree's view-state
			// list. Rendering starts from the parent id "Root", so top-level nodes need that
			// parent id to be shown.
			if (tree != null) tree.AddNode(ParentNodeId, Node);
		}
	}

	/// <summary>A user control loaded into a UserControlContainer; Content is the loaded control.</summary>
	public class CmdSwapView : PageCommand
	{
		internal CmdSwapView(string containerId, string ascxUrl, Control content)
		{
			ContainerId = containerId;
			AscxUrl = ascxUrl;
			Content = content;
		}

		public string ContainerId { get; private set; }
		public string AscxUrl { get; private set; }
		public Control Content { get; private set; }

		/// <summary>The content gets an id of its container's, the same on every request, so its controls post back under the names they were shown with.</summary>
		internal void Apply(UserControlContainer container)
		{
			// For a container "Main", the content's id becomes "MainContent".
			Content.ID = container.ID + "Content";
			// Clearing first leaves only the new view in the container.
			container.Controls.Clear();
			container.Controls.Add(Content);
		}

		internal override void Apply(Page page)
		{
			UserControlContainer container = page.FindControlDeep(ContainerId) as UserControlContainer;
			// The Contains check stops a second Apply with the same content from clearing the
			// container and adding the content again.
			if (container != null && !container.Controls.Contains(Content)) Apply(container);
		}
	}

	/// <summary>A message box on the page.</summary>
	[Serializable]
	public class CmdShowMessageBox : PageCommand
	{
		public enum MessageBoxButton
		{
			Ok,
			OkCancel,
			YesNo
		}

		public enum MessageBoxType
		{
			Information,
			Question,
			ErrorDialog
		}

		internal CmdShowMessageBox(string message, MessageBoxType type, MessageBoxButton buttons)
		{
			Message = message;
			Type = type;
			Buttons = buttons;
		}

		public string Message { get; private set; }
		public MessageBoxType Type { get; private set; }
		public MessageBoxButton Buttons { get; private set; }

		internal override void Apply(Page page)
		{
			// Only ErrorDialog changes the text, adding the prefix "Error: ". Information and
			// Question show the message unchanged, and Buttons is passed through.
			page.ShowMessage((Type == MessageBoxType.ErrorDialog ? "Error: " : string.Empty) + Message, Buttons);
		}
	}
}
