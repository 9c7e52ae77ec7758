using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Lookup of the stocked parts (stock area, location, part) for the transaction pages and the Materials Manager
	/// (ShowAreaPartLocationLookup.ascx); closes with the grid state, whose chosen row has the cells
	/// StockInformation.StockArea.StockArea, .StockLocation.LocationName, .Part.PartNumber and .Part.Description.
	/// </summary>
	public class ShowAreaPartLocationApplet : SearchApplet
	{
		public override Result InitView()
		{
			// The page path decides which lookup control the applet shows; the same InitView(bool,
			// bool, string) overload serves the other lookups in this namespace.
			return InitView(true, true, PagePath + "/ShowAreaPartLocationLookup.ascx");
		}

		public Result InitView(string stockArea, string location, string partNumber, string title)
		{
			// Without the extra flag the part number only fills the edit box and the search is not
			// held to it.
			return InitView(stockArea, location, partNumber, title, false);
		}

		/// <summary>partFixed: the search keeps to partNumber (a Materials Manager line's part).</summary>
		public Result InitView(string stockArea, string location, string partNumber, string title, bool partFixed)
		{
			// The values go into state before InitView runs, because InitialLoad and
			// AddWhereCriteria read them back from there.
			DefaultTitle = title;
			SaveStateValue("StockArea", stockArea);
			SaveStateValue("StockLocation", location);
			SaveStateValue("PartNumber", partNumber);
			SaveStateValue("PartFixed", partFixed);
			return InitView();
		}

		protected override Result InitialLoad()
		{
			Result result = SetControlValue("SearchEdit_ebStockArea", GetStateValue("StockArea"));
			result += SetControlValue("SearchEdit_ebLocationName", GetStateValue("StockLocation"));
			result += SetControlValue("SearchEdit_ebPartNumber", GetStateValue("PartNumber"));
			// The edit boxes are filled before PerformSearch runs, so the first grid opens already
			// searched rather than empty.
			return result + PerformSearch() + base.InitialLoad();
		}

		protected override Result AddWhereCriteria(SqlBuilder builder, ref ArrayList componentCollection)
		{
			string partNumber = GetStateValue("PartNumber") as string;
			// The part filter is added only when PartFixed is set and a part number was given; a
			// fixed flag with an empty part number leaves the search open.
			if (GetStateValue<bool>("PartFixed") && !string.IsNullOrEmpty(partNumber))
			{
				// This criterion is added on top of the base criteria, which come from the edit
				// boxes.
				builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, partNumber));
			}
			return base.AddWhereCriteria(builder, ref componentCollection);
		}
	}
}
