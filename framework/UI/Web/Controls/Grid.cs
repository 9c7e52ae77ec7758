using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Data.Paging;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A column of a grid: its id is the data column's name.</summary>
	[Serializable]
	public class GridColumn
	{
		internal GridColumn(string id)
		{
			ID = id;
		}

		public string ID { get; private set; }
	}

	/// <summary>A grid's rows, selection and edits; the key of a row is its gcKey column, else its StkKey column (a stock bucket's rows), else its first column.</summary>
	[Serializable]
	public class GridState
	{
		/// <summary>Row key of the inline editor row.</summary>
		public const string EditorRecord = "_EDITOR_RECORD_";
		const int PageSize = 50;

		public GridState(string id)
		{
			ID = id;
			SelectedRows = new GridRowCollection();
			UpdatedRows = new GridRowCollection();
			AddedRows = new GridRowCollection();
			DeletedKeys = new ArrayList();
			EditorValues = new Dictionary<string, object>();
		}

		public string ID { get; private set; }
		public DataView Data { get; private set; }
		/// <summary>
		/// A table that is an IPager is bound itself, so paging goes through the pager; otherwise
		/// the view is bound, so its RowFilter applies.
		/// </summary>
		public object DataSource { get { return Data != null && Data.Table is IPager ? (object)Data.Table : Data; } }
		public GridRowCollection SelectedRows { get; private set; }
		public GridRowCollection UpdatedRows { get; private set; }
		public GridRowCollection AddedRows { get; private set; }
		public IList DeletedKeys { get; private set; }
		public bool CanAdd { get; set; }
		public bool CanEdit { get; set; }
		public bool CanDelete { get; set; }
		public object SelectedKey { get { return SelectedRows.Count == 0 ? null : SelectedRows[0].Key; } }
		public object EditorKey { get; internal set; }
		internal Dictionary<string, object> EditorValues { get; private set; }
		internal bool Rebind { get; private set; }

		public GridColumnCollection Columns
		{
			// Built anew on every read, so two reads give different GridColumn objects: compare
			// columns by ID, not by reference.
			get { return new GridColumnCollection(Data == null ? new List<GridColumn>() : Data.Table.Columns.Cast<DataColumn>().Select(c => new GridColumn(c.ColumnName)).ToList()); }
		}

		/// <summary>Rows shown: all, or the first page when the data is an auto-paged DataTablePager.</summary>
		internal IEnumerable<DataRowView> ShownRows
		{
			get
			{
				if (Data == null) return Enumerable.Empty<DataRowView>();
				DataTablePager pager = Data.Table as DataTablePager;
				IEnumerable<DataRowView> rows = Data.Cast<DataRowView>();
				// Only an auto-paged DataTablePager is cut, to the first 50 rows; any other table
				// shows every row the view lets through.
				return pager != null && pager.AutoPage ? rows.Take(PageSize) : rows;
			}
		}

		/// <summary>Replaces the rows with the table's.</summary>
		public Result AddData(DataTable data)
		{
			// A null table leaves the grid empty. Selection and edits refer to the old rows, so
			// they are dropped as well.
			Data = data == null ? null : data.DefaultView;
			ClearSelection();
			Rebind = true;
			return Result.Success;
		}

		public Result ClearData()
		{
			// Keeps the columns and removes only the rows. Rebind is left as it was.
			if (Data != null) Data.Table.Rows.Clear();
			ClearSelection();
			return Result.Success;
		}

		void ClearSelection()
		{
			SelectedRows.Clear();
			UpdatedRows.Clear();
			AddedRows.Clear();
			DeletedKeys.Clear();
			EditorKey = null;
			EditorValues.Clear();
		}

		public Result Refresh(bool rebind)
		{
			Rebind = rebind;
			return Result.Success;
		}

		internal DataRow RowByKey(object key)
		{
			// Keys are compared as strings, so an int key 7 matches the posted text "7". Deleted
			// rows are skipped because reading their current values throws. Each call scans every
			// row.
			return Data == null || key == null ? null : Data.Table.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && Converter.CastToString(KeyOf(r)) == Converter.CastToString(key));
		}

		internal static object KeyOf(DataRow row)
		{
			// Key column order is gcKey, then StkKey, then the first column. RowByKey, rendering
			// and posting all depend on this order.
			return row.Table.Columns.Contains("gcKey") ? row["gcKey"] : row.Table.Columns.Contains("StkKey") ? row["StkKey"] : row[0];
		}

		internal GridRow Row(object key)
		{
			DataRow row = RowByKey(key);
			return row == null ? null : new GridRow(row);
		}

		/// <summary>Posted selection and edits: keys of ticked rows, edited cells by row key and column; editorKey the row edited.</summary>
		internal void Post(IEnumerable<object> selectedKeys, IDictionary<object, Dictionary<string, object>> edits, object editorKey = null)
		{
			// EditorValues is kept, so the new row's typed values survive a post that only ticks
			// or edits rows.
			EditorKey = editorKey;
			SelectedRows.Clear();
			UpdatedRows.Clear();
			AddedRows.Clear();
			DeletedKeys.Clear();
			foreach (object key in selectedKeys)
			{
				// Keys with no matching row are dropped without error.
				GridRow row = Row(key);
				if (row != null) SelectedRows.Add(row);
			}
			foreach (KeyValuePair<object, Dictionary<string, object>> edit in edits)
			{
				GridRow row = Row(edit.Key);
				if (row == null) continue;
				// Replaces the row's edits with the posted ones; edits from earlier posts are not
				// merged in.
				row.Edits = edit.Value;
				UpdatedRows.Add(row);
			}
		}

		/// <summary>The new row's posted values (typed as its columns, empty ones as the type's empty value, blank when untyped): kept for the new row, a row of AddedRows when added.</summary>
		internal void PostNew(IDictionary<string, string> values, bool add)
		{
			if (Data == null) return;
			// NewRow gives a detached row, so the table itself is not changed here.
			DataRow row = Data.Table.NewRow();
			foreach (DataColumn column in Data.Table.Columns)
			{
				string text;
				values.TryGetValue(column.ColumnName, out text);
				// The raw text is kept so the new row renders again exactly as it was typed.
				EditorValues[column.ColumnName] = text;
				// Empty text gives "" for string, DBNull for object, and the type's default for
				// value types (0 for int). Other text is converted in the current culture, and
				// text that doesn't parse throws.
				row[column] = string.IsNullOrEmpty(text) ? (column.DataType == typeof(string) ? string.Empty : column.DataType == typeof(object) ? DBNull.Value : Activator.CreateInstance(column.DataType))
					: Convert.ChangeType(text, column.DataType, System.Globalization.CultureInfo.CurrentCulture);
			}
			// Without Add, the values are only kept for the editor row.
			if (add) AddedRows.Add(new GridRow(row));
		}

		/// <summary>The rows deleted: their keys (a whole number as int).</summary>
		internal void PostDeleted(IEnumerable<object> keys)
		{
			int number;
			// "42" is stored as int 42, while "A-1" stays a string. RowByKey matches either form,
			// because it compares strings.
			foreach (object key in keys) DeletedKeys.Add(int.TryParse(Converter.CastToString(key), out number) ? number : key);
		}

		/// <summary>Writes the posted edits into the data.</summary>
		public Result AcceptEdits()
		{
			// Edits go in before the deletes, and both must happen before AcceptChanges commits
			// them.
			WriteEdits();
			foreach (object key in DeletedKeys)
			{
				DataRow row = RowByKey(key);
				if (row != null) row.Delete();
			}
			// Expects Data to be set. AcceptChanges detaches the rows deleted above, which the
			// next line relies on.
			Data.Table.AcceptChanges();
			// Rows deleted by AcceptChanges leave the selection; the other selected rows stay.
			SelectedRows.RemoveAll(r => r.DataRow.RowState == DataRowState.Detached);
			UpdatedRows.Clear();
			AddedRows.Clear();
			DeletedKeys.Clear();
			EditorValues.Clear();
			return Result.Success;
		}

		/// <summary>The cell of the row edited (EditorKey), else of the new row.</summary>
		internal object EditorCell(string column)
		{
			object value;
			DataRow row = RowByKey(EditorKey);
			// DBNull is read as null, just as a new-row cell that was never set reads as null.
			if (row != null) return row[column] is DBNull ? null : row[column];
			return EditorValues.TryGetValue(column, out value) ? value : null;
		}

		/// <summary>Sets a cell of a row (by key) or of the editor row (EditorRecord).</summary>
		public Result SetCellValue(object rowKey, GridColumn column, object value)
		{
			if (column == null) return Result.Error("No such column in " + ID + ".");
			// EditorRecord with no EditorKey means the new row. Its value goes into EditorValues
			// as given, not typed.
			if (Converter.CastToString(rowKey) == EditorRecord && EditorKey == null)
			{
				EditorValues[column.ID] = value;
				return Result.Success;
			}
			// EditorRecord with an EditorKey addresses the row being edited.
			DataRow row = RowByKey(Converter.CastToString(rowKey) == EditorRecord ? EditorKey : rowKey);
			if (row == null) return Result.Error("No row " + rowKey + " in " + ID + ".");
			// A null value is stored as DBNull.
			row[column.ID] = value ?? DBNull.Value;
			return Result.Success;
		}

		void WriteEdits()
		{
			foreach (GridRow row in UpdatedRows)
			{
				foreach (KeyValuePair<string, object> edit in row.Edits)
				{
					// Posted values are text. They are converted to the column's type in the
					// current culture, and text that doesn't fit throws.
					row.DataRow[edit.Key] = edit.Value == null ? DBNull.Value : Convert.ChangeType(edit.Value, row.DataRow.Table.Columns[edit.Key].DataType);
				}
			}
		}

		/// <summary>Shows the data through the filter, the posted edits written into it.</summary>
		public Result SynchronizeDataView(string filter)
		{
			if (Data == null) return Result.NoDataFound;
			// Edits are written first so the filter sees the posted values. AcceptEdits writes
			// them again with the same values.
			WriteEdits();
			// An empty filter shows every row.
			Data.RowFilter = filter;
			Rebind = true;
			return Result.Success;
		}

		public Result SynchronizeDataView()
		{
			return SynchronizeDataView(string.Empty);
		}

		/// <summary>Columns by id or position.</summary>
		public class GridColumnCollection : List<GridColumn>
		{
			internal GridColumnCollection(List<GridColumn> columns) : base(columns)
			{
			}

			/// <summary>
			/// Exact id first, then the id with "gc" removed, ignoring case: "gcPartNumber" finds
			/// PartNumber.
			/// </summary>
			public GridColumn this[string columnId] { get { return this.FirstOrDefault(c => c.ID == columnId) ?? this.FirstOrDefault(c => string.Equals(c.ID, columnId.Replace("gc", ""), StringComparison.OrdinalIgnoreCase)); } }
		}

		[Serializable]
		public class GridRowCollection : List<GridRow>
		{
		}

		/// <summary>A row: its cells by column id, data path ("Part.PartNumber" finds column PartNumber) or position.</summary>
		[Serializable]
		public class GridRow
		{
			internal GridRow(DataRow row)
			{
				DataRow = row;
				Edits = new Dictionary<string, object>();
			}

			internal DataRow DataRow { get; private set; }
			internal Dictionary<string, object> Edits { get; set; }
			internal object Key { get { return KeyOf(DataRow); } }

			public GridCellCollection Cells
			{
				get
				{
					// The cell's column id is the caption, which is the column name unless one was
					// set. A posted edit hides the stored value.
					return new GridCellCollection(DataRow.Table.Columns.Cast<DataColumn>()
						.Select(c => new GridCell(new GridColumn(c.Caption), Edits.ContainsKey(c.ColumnName) ? Edits[c.ColumnName] : DataRow[c])).ToList());
				}
			}
		}

		public class GridCellCollection : List<GridCell>
		{
			internal GridCellCollection(List<GridCell> cells) : base(cells)
			{
			}

			public GridCell this[string columnId]
			{
				get
				{
					// "Part.PartNumber" gives "PartNumber"; an id without a dot is used whole.
					string name = columnId.Substring(columnId.LastIndexOf('.') + 1);
					// Exact id, then the last path segment ignoring case, then that segment
					// against "gc" plus the id ("gcQty" finds Qty).
					return this.FirstOrDefault(c => c.Column.ID == columnId) ?? this.FirstOrDefault(c => string.Equals(c.Column.ID, name, StringComparison.OrdinalIgnoreCase))
						?? this.FirstOrDefault(c => string.Equals("gc" + c.Column.ID, name, StringComparison.OrdinalIgnoreCase));
				}
			}

			/// <summary>The cell of the column by its id or by the data field its path ends in ("RequisitionKey").</summary>
			public GridCell GetByInternalColumnID(string internalId)
			{
				// The dot keeps "RequisitionKey" from matching a column such as
				// "OldRequisitionKey".
				return this.FirstOrDefault(c => c.Column.ID == internalId || c.Column.ID.EndsWith("." + internalId));
			}
		}

		[Serializable]
		public class GridCell
		{
			internal GridCell(GridColumn column, object value)
			{
				Column = column;
				// An integer column reads as int, as SQL Server's int columns do (the SQLite stand-in gives long).
				Value = value is DBNull ? null : value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue ? (int)(long)value : value;
			}

			public GridColumn Column { get; private set; }
			public object Value { get; private set; }
		}
	}

	/// <summary>A data grid: rows with a selection box; clicking a row chooses it and runs the grid's Rule. With CanAdd a new row whose Add button
	/// runs AddRule (AddedRows), with CanEdit the Update button runs UpdateRule (UpdatedRows), with CanDelete the Delete button runs DeleteRule
	/// (DeletedKeys: the ticked rows); the "..." of the new row's PopupColumn runs PopupRule. With CanEdit and EditColumns only those cells
	/// are inputs; with RowEditRule a changed cell runs it on its row, a cell of CellPopupRules ("gcColumn:Rule,...") has a "..." running
	/// that rule on its row (the row is the state's EditorKey).</summary>
	public class Grid : WebControl, IValueControl
	{
		const string Add = "wx:add", Update = "wx:update", Delete = "wx:delete", Popup = "wx:popup", Edit = "wx:edit";

		GridState m_State;

		/// <summary>
		/// Created on first use, taking the control's ID at that moment.
		/// </summary>
		public GridState State { get { return m_State ?? (m_State = new GridState(ID)); } }
		public bool CanAdd { get { return State.CanAdd; } set { State.CanAdd = value; } }
		public bool CanEdit { get { return State.CanEdit; } set { State.CanEdit = value; } }
		public bool CanDelete { get { return State.CanDelete; } set { State.CanDelete = value; } }
		public string Title { get; set; }

		public Result AddData(DataTable data)
		{
			return State.AddData(data);
		}

		/// <summary>
		/// A value that is not a GridState, null included, keeps the current state.
		/// </summary>
		object IValueControl.ControlValue { get { return State; } set { m_State = value as GridState ?? m_State; } }

		/// <summary>Reads the ticked rows, the clicked row (argument) and edited cells of the posted form.</summary>
		internal void ReadPost(System.Collections.Specialized.NameValueCollection form, string clickedKey)
		{
			// An argument starting "wx:" is a command; anything else is the key of a clicked row.
			// So row keys must not start with "wx:".
			string command = clickedKey != null && clickedKey.StartsWith("wx:") ? clickedKey : null;
			if (command != null) clickedKey = null;
			// "wx:edit$42" or "wx:popup$42$Qty" gives editor key "42"; a bare command like
			// "wx:add" gives none.
			string[] edited = (command ?? string.Empty).Split('$');
			// Every checkbox shares one name, so the form posts their values comma-joined.
			List<object> selected = (form[UniqueID + "$sel"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Cast<object>().ToList();
			// A clicked row becomes the whole selection, replacing the ticks.
			if (clickedKey != null) selected = new List<object> { clickedKey };
			Dictionary<object, Dictionary<string, object>> edits = new Dictionary<object, Dictionary<string, object>>();
			string prefix = UniqueID + "$cell$";
			foreach (string name in form.AllKeys.Where(k => k != null && k.StartsWith(prefix)))
			{
				// "<UniqueID>$cell$42$Qty" gives ["42", "Qty"], so keys and column ids must not
				// contain '$'.
				string[] parts = name.Substring(prefix.Length).Split('$');
				DataRow row = State.RowByKey(parts[0]);
				// Only inputs whose text differs from the stored value count as edits.
				if (row == null || Converter.CastToString(row[parts[1]]) == form[name]) continue;
				if (!edits.ContainsKey(parts[0])) edits[parts[0]] = new Dictionary<string, object>();
				edits[parts[0]][parts[1]] = form[name];
			}
			// Must run before PostDeleted, because Post clears DeletedKeys.
			State.Post(selected, edits, edited.Length > 1 ? edited[1] : null);
			// Delete removes the ticked rows, or the clicked one.
			if (command == Delete) State.PostDeleted(selected);
			string prefixNew = UniqueID + "$new$";
			Dictionary<string, string> added = form.AllKeys.Where(k => k != null && k.StartsWith(prefixNew)).ToDictionary(k => k.Substring(prefixNew.Length), k => form[k]);
			// The new row's values are always kept, but they become an added row only with Add.
			if (added.Count > 0) State.PostNew(added, command == Add);
		}

		/// <summary>The source a posted argument names: "grid!column" for a cell's popup, else the grid.</summary>
		internal string SourceOf(string argument)
		{
			string[] parts = (argument ?? string.Empty).Split('$');
			// "wx:popup$42$Qty" gives "Grid1!Qty". The new row's plain "wx:popup" gives the grid.
			return parts[0] == Popup && parts.Length > 2 ? ID + "!" + parts[2] : ID;
		}

		/// <summary>The rule a posted argument runs: the row command's rule, else Rule (a row clicked).</summary>
		internal string RuleOf(string argument)
		{
			string[] parts = (argument ?? string.Empty).Split('$');
			if (parts[0] == Edit) return Attributes["RowEditRule"];
			if (parts[0] == Popup && parts.Length > 2)
			{
				// "Qty:QtyRule, Part:PartRule" is matched on the column id. Entries that are not
				// name:rule are ignored, and no match gives null.
				return (Attributes["CellPopupRules"] ?? string.Empty).Split(',').Select(p => p.Split(':')).Where(p => p.Length == 2 && p[0].Trim() == parts[2]).Select(p => p[1].Trim()).FirstOrDefault();
			}
			// Compares the whole argument, so a clicked row's key falls through to Rule.
			switch (argument)
			{
				case Add: return Attributes["AddRule"];
				case Update: return Attributes["UpdateRule"];
				case Delete: return Attributes["DeleteRule"];
				case Popup: return Attributes["PopupRule"];
				default: return Attributes["Rule"];
			}
		}

		string Button(string text, string command)
		{
			return "<input type=\"button\" value=\"" + text + "\" onclick=\"" + Page.ClientScript.GetPostBackEventReference(this, command) + "\" />";
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (Title != null) writer.Write("<div class=\"wx-grid-title\">" + Page.Server.HtmlEncode(Title) + "</div>");
			writer.Write("<table class=\"wx-grid\"><tr><th></th>");
			foreach (GridColumn column in State.Columns) writer.Write("<th>" + Page.Server.HtmlEncode(column.ID) + "</th>");
			writer.Write("</tr>");
			HashSet<string> selected = new HashSet<string>(State.SelectedRows.Select(r => Converter.CastToString(r.Key)));
			foreach (DataRowView row in State.ShownRows)
			{
				string key = Converter.CastToString(GridState.KeyOf(row.Row));
				writer.Write("<tr><td><input type=\"checkbox\" name=\"" + UniqueID + "$sel\" value=\"" + Page.Server.HtmlEncode(key) + "\"" + (selected.Contains(key) ? " checked" : "") + " /></td>");
				foreach (GridColumn column in State.Columns)
				{
					string text = Page.Server.HtmlEncode(Converter.CastToString(row[column.ID]));
					string cell = "$" + Page.Server.HtmlEncode(key) + "$" + column.ID;
					// Without EditColumns every column is an input.
					bool editable = Attributes["EditColumns"] == null || Attributes["EditColumns"].Split(',').Any(c => c.Trim() == column.ID);
					// Read-only grids link each cell so that clicking posts the row key. An
					// editable grid shows the columns it doesn't edit as plain text.
					writer.Write(State.CanEdit && editable ? "<td><input name=\"" + UniqueID + "$cell" + cell + "\" value=\"" + text + "\""
							+ (Attributes["RowEditRule"] == null ? "" : " onchange=\"" + Page.ClientScript.GetPostBackEventReference(this, Edit + "$" + key) + "\"") + " />"
							+ (RuleOf(Popup + cell) == null ? "" : Button("...", Popup + cell)) + "</td>"
						: State.CanEdit ? "<td>" + text + "</td>" : "<td><a href=\"javascript:" + Page.ClientScript.GetPostBackEventReference(this, Uri.EscapeDataString(System.Web.HttpUtility.JavaScriptStringEncode(key))) + "\">" + text + "</a></td>");
				}
				writer.Write("</tr>");
			}
			// The new row needs both CanAdd and an AddRule to be shown.
			if (State.CanAdd && Attributes["AddRule"] != null)
			{
				writer.Write("<tr><td>+</td>");
				foreach (GridColumn column in State.Columns)
				{
					object value;
					// Values from EditorValues put the typed text back after a postback.
					State.EditorValues.TryGetValue(column.ID, out value);
					writer.Write("<td><input name=\"" + UniqueID + "$new$" + column.ID + "\" value=\"" + Page.Server.HtmlEncode(Converter.CastToString(value)) + "\" />"
						+ (column.ID == Attributes["PopupColumn"] ? Button("...", Popup) : "") + "</td>");
				}
				writer.Write("<td>" + Button("Add", Add) + "</td></tr>");
			}
			writer.Write("</table>");
			if (State.CanEdit && Attributes["UpdateRule"] != null) writer.Write(Button("Update", Update));
			// Delete is also shown when the grid has a Bind but no DeleteRule.
			if (State.CanDelete && (Attributes["DeleteRule"] != null || Attributes["Bind"] != null)) writer.Write(Button("Delete", Delete));
		}
	}
}
