using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Search;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Lookup of the locations of a stock area where a kit part is stocked, for the kit parts' stock grid (ShowLocationLookup.ascx);
	/// closes with the grid state, whose chosen row has the cells StockLocation, StockInformationKey and UnitCost.
	/// </summary>
	public class ShowLocationApplet : SearchApplet
	{
		public override Result InitView()
		{
			return InitView(true, true, PagePath + "/ShowLocationLookup.ascx");
		}

		/// <summary>kitPartNumber (the tree node chosen) is the part searched when partNumber is not given.</summary>
		public Result InitView(string stockArea, string partNumber, string kitPartNumber, string currentPage, string title)
		{
			DefaultTitle = title;
			SaveStateValue("StockArea", stockArea);
			// A null or empty partNumber falls back to kitPartNumber, so the state always holds
			// one of the two.
			SaveStateValue("PartNumber", string.IsNullOrEmpty(partNumber) ? kitPartNumber : partNumber);
			return InitView();
		}

		protected override Result InitialLoad()
		{
			// The search runs at load with no edit boxes filled, so the rows depend only on the
			// two state filters added in AddWhereCriteria.
			return PerformSearch() + base.InitialLoad();
		}

		protected override Result AddWhereCriteria(SqlBuilder builder, ref ArrayList componentCollection)
		{
			// Both filters are always added with Equal and no wildcard, so the list holds only
			// rows for this exact stock area and part.
			builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, GetStateValue("StockArea")));
			builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, GetStateValue("PartNumber")));
			return base.AddWhereCriteria(builder, ref componentCollection);
		}

		/// <summary>The cells are named as LocPopupClosed reads them.</summary>
		protected override Result LoadGridData(DataTablePager data, GridState grid)
		{
			// OnHandQty is renamed along with the three cells named in the class summary.
			data.Columns["StockInformation.StockInformationKey"].Caption = "StockInformationKey";
			data.Columns["StockInformation.StockLocation.LocationName"].Caption = "StockLocation";
			data.Columns["StockInformation.QuantityOnHand"].Caption = "OnHandQty";
			data.Columns["StockInformation.AverageCost"].Caption = "UnitCost";
			return base.LoadGridData(data, grid);
		}
	}
}
