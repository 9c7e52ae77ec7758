using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
	/// <summary>A lookup: criteria controls bound to a component's properties ("PartCatalog.PartNumber") and the result grid gdSearch
	/// (its Columns attribute names the property paths it shows, the first one keys the rows); PerformSearch fills the grid,
	/// SelectRow closes the lookup with the chosen row.</summary>
	public class SearchApplet : ChildVisualApplet
	{
		public SearchApplet()
		{
		}

		/// <summary>The criteria keep what was typed: no component values are shown in them.</summary>
		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();
			PerformToWindow = false;
			return result;
		}

		public bool UseDistinctSelect
		{
			get { return Converter.CastToBool(GetStateValue("wx:Distinct")); }
			set { SaveStateValue("wx:Distinct", value); }
		}

		bool MultiSelect { get { return Converter.CastToBool(GetStateValue("wx:MultiSelect")); } }

		public Result InitView(bool isPopup, bool multiSelect, string lookupAscxUrl)
		{
			SaveStateValue("wx:MultiSelect", multiSelect);
			return isPopup ? OpenModalWindow(lookupAscxUrl, 1000, 636, DefaultTitle) : SetViewPage(lookupAscxUrl);
		}

		public Result InitView(bool isPopup, string lookupAscxUrl)
		{
			return InitView(isPopup, false, lookupAscxUrl);
		}

		public Result InitView(bool isPopup, bool multiSelect)
		{
			return InitView(isPopup, multiSelect, PagePath + "/" + GetType().Name + ".ascx");
		}

		/// <summary>Searches moniker's component; keyColumn (a bind path) is the column the chosen rows are keyed by.</summary>
		public Result InitView(bool isPopup, bool multiSelect, string moniker, string keyColumn)
		{
			SaveStateValue("wx:Moniker", moniker);
			SaveStateValue("wx:KeyColumn", keyColumn.Substring(keyColumn.LastIndexOf('.') + 1));
			return InitView(isPopup, multiSelect);
		}

		/// <summary>The view's result grid: gdSearch unless the view names it otherwise (gdPOLineItemSearch).</summary>
		public string GetGridName()
		{
			MarkupControl grid = ViewControls().FirstOrDefault(c => c.Type == "Grid");
			return grid == null ? "gdSearch" : grid.Id;
		}

		public virtual Result PerformSearch()
		{
			return PerformSearch(null, false);
		}

		public Result PerformSearchAddingWhereOps(DBOperativeCollection ops)
		{
			return PerformSearch(ops, false);
		}

		/// <summary>Searches with the screen criteria plus wheres (substitute: wheres alone) and the applet's AddWhereCriteria.</summary>
		protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			SqlBuilder builder;
			ArrayList components;
			Result result = GetSearchWheres(out builder, out components);
			if (substitute) builder = new SqlBuilder();
			foreach (IDOperative op in wheres ?? new DBOperativeCollection())
			{
				if (builder.WhereOperatives == null || !builder.WhereOperatives.Contains(op)) builder.AddWhereIDOperative(op);
			}
			result += AddWhereCriteria(builder, ref components);
			string moniker = Moniker(components);
			if (moniker == null) return result + Result.Error("The lookup names no component.");
			DataTable rows;
			WebControl gridControl = FindControl(GetGridName()) as WebControl;
			string columns = gridControl == null ? null : gridControl.Attributes["Columns"];
			result += Component.Search(moniker, builder.WhereOperatives, UseDistinctSelect,
				columns == null ? null : columns.Split(',').Select(c => c.Trim()).ToList(), out rows);
			if (result.HasFailed) return result;
			string key = GetStateValue("wx:KeyColumn") as string;
			if (key != null && rows.Columns.Contains(key)) rows.Columns[key].SetOrdinal(0);
			GridState grid = GetControlValue(GetGridName()) as GridState ?? new GridState(GetGridName());
			return result + LoadGridData(new DataTablePager(rows), grid);
		}

		string Moniker(ArrayList components)
		{
			string moniker = GetStateValue("wx:Moniker") as string;
			return moniker ?? components.OfType<string>().FirstOrDefault();
		}

		/// <summary>Terms of the filled-in criteria controls: text starts with, a SearchRange gives its bounds, other values equal;
		/// operatives lists the monikers of the components they search.</summary>
		public Result GetSearchWheres(out SqlBuilder where, out ArrayList operatives)
		{
			where = new SqlBuilder();
			operatives = new ArrayList();
			foreach (System.Collections.Generic.KeyValuePair<string, string> bind in Binds())
			{
				string entity = bind.Value.Split('.')[0];
				Type type = typeof(SearchApplet).Assembly.GetTypes().FirstOrDefault(t => t.Name == entity && typeof(IComponent).IsAssignableFrom(t) && !t.IsInterface);
				if (type == null) continue;
				if (!operatives.Contains(type.FullName)) operatives.Add(type.FullName);
				string module = type.Namespace.Substring(type.Namespace.IndexOf('.') + 1);
				object value = GetControlValue(bind.Key);
				SearchRange range = value as SearchRange;
				if (range != null)
				{
					string from = ((TextBox)range.Items[0]).Text, to = ((TextBox)range.Items[1]).Text;
					// the bounds as the bound property's type (a date typed as shown, not its text)
					Type bound = bind.Value.Split('.').Skip(1).Aggregate(type, (t, name) => ComponentMap.For(Component.ClassOf(t)).Find(name).Property.PropertyType);
					if (from.Length > 0) where.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(module, bind.Value, ComparisonOperator.GreatThanOrEqual, Component.ConvertTo(from, bound)));
					if (to.Length > 0) where.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(module, bind.Value, ComparisonOperator.LessThanOrEqual, Component.ConvertTo(to, bound)));
				}
				else if (value is string && ((string)value).Trim().Length > 0)
				{
					where.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(module, bind.Value, ComparisonOperator.StartsWith, ((string)value).Trim()));
				}
				else if (value != null && !(value is string) && !(value is DateTime && (DateTime)value == NullDefault.DateTimeDefault))
				{
					where.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(module, bind.Value, ComparisonOperator.Equal, value));
				}
			}
			return Result.Success;
		}

		/// <summary>Hook for the applet's own terms; the base leaves out deleted records and the "none" record (key 1).</summary>
		protected virtual Result AddWhereCriteria(SqlBuilder builder, ref ArrayList componentCollection)
		{
			string moniker = Moniker(componentCollection);
			Type type = moniker == null ? null : typeof(Component).Assembly.GetType(moniker);
			if (type == null) return Result.Success;
			ComponentMap map = ComponentMap.For(type);
			string module = moniker.Substring(moniker.IndexOf('.') + 1, moniker.LastIndexOf('.') - moniker.IndexOf('.') - 1);
			if (map.Deleted != null) builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(module, map.Entity + "." + map.Deleted.Name, ComparisonOperator.Equal, 0));
			if (map.Key != null) builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(module, map.Entity + "." + map.Key.Name, ComparisonOperator.GreaterThan, 1));
			return Result.Success;
		}

		/// <summary>Shows the rows in the grid.</summary>
		protected virtual Result LoadGridData(DataTablePager data, GridState grid)
		{
			Result result = grid.AddData(data);
			return result + SetControlValue(grid.ID, grid);
		}

		/// <summary>Rule of a result grid that views its rows: opens the viewer applet the grid names (InfoViewer) on the chosen row's key.</summary>
		public Result OpenRowViewer()
		{
			string name = GetGridName();
			GridState grid = GetControlValue(name) as GridState;
			MarkupControl markup = ViewControls().FirstOrDefault(c => c.Id == name);
			if (grid == null || grid.SelectedRows.Count == 0 || markup == null) return OpenMessageBox(LoadLocalString("SelectRow", "Select a row from the grid."));
			return CallChildApplet(markup.Attributes["InfoViewer"], null, grid.SelectedKey);
		}

		/// <summary>Rule of the result grid: closes the lookup with the chosen rows (multi-select or custom search window: the grid state) or the chosen row's values.</summary>
		public Result SelectRow()
		{
			GridState grid = GetControlValue(GetGridName()) as GridState;
			if (grid == null || grid.SelectedRows.Count == 0) return OpenMessageBox(LoadLocalString("SelectRow", "Select a row from the grid."));
			if (MultiSelect || Converter.CastToBool(GetStateValue("wx:ReturnGrid"))) return CloseModalView(false, grid);
			return CloseModalView(grid.SelectedRows[0].Cells.Select(c => c.Value).ToArray());
		}
	}
}
