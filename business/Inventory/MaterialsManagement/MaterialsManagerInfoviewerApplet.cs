using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.MaterialsManagement
{
	/// <summary>The Materials Manager of a stock area: lists the area's stock items; each action button (btn + action) opens
	/// MaterialsManager + action + Applet on the chosen items, and the list is searched again when that applet closes.
	/// A second list holds the open requisition lines the area can fill (their part stocked at a primary location of it); its buttons
	/// (btn + action + Lines) open the action to fill the chosen lines.</summary>
	public class MaterialsManagerInfoviewerApplet : VisualApplet
	{
		/// <summary>
		/// The same name serves as the grid control and its GridState.
		/// </summary>
		const string StockGrid = "gStockItems";

		/// <summary>Grid column and the StockInformation property it shows; the first (the stock item's key) keys the rows.</summary>
		static readonly string[][] Columns =
		{
			new[] { "gcKey", "StockInformation.StockInformationKey" },
			new[] { "gcPartNum", "StockInformation.Part.PartNumber" },
			new[] { "gcDescription", "StockInformation.Part.Description" },
			new[] { "gcLocation", "StockInformation.StockLocation.LocationName" },
			new[] { "gcQtyOnHand", "StockInformation.QuantityOnHand" },
			new[] { "gcQtyReserved", "StockInformation.QuantityReserved" },
			new[] { "gcUOS", "StockInformation.Part.StockUnitOfMeasure.Code" },
		};

		const string LineGrid = "gRequisitionLines";

		/// <summary>Requisition line grid column and the LineItemSingle property it shows; the first (the line's key) keys the rows.</summary>
		static readonly string[][] LineColumns =
		{
			new[] { "gcLineItemKey", "LineItemSingle.LineItemSingleKey" },
			new[] { "gcRequisitionNum", "LineItemSingle.Requisition.RequisitionKey" },
			new[] { "gcLineItem", "LineItemSingle.LineItem" },
			new[] { "gcPartNum", "LineItemSingle.Part.PartNumber" },
			new[] { "gcDescription", "LineItemSingle.Part.Description" },
			new[] { "gcReqQty", "LineItemSingle.Quantity" },
			new[] { "gcQtyIssued", "LineItemSingle.QuantityIssued" },
			new[] { "gcNeedDate", "LineItemSingle.NeedDate" },
		};

		/// <summary>Requisition line states still to be filled.</summary>
		static readonly string[] OpenLineStates = { "A", "O", "F", "T" };

		protected override string PageUrl
		{
			get { return PagePath + "/MaterialsManager.aspx"; }
		}

		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();
			DefaultTitle = LoadLocalString("WindowTitle");
			return result;
		}

		/// <summary>Rule of btnSearch: lists the stock items of the stock area typed.</summary>
		public Result Search()
		{
			// Invalid input leaves both lists as they are and reports success.
			if (!ValidatePageControls())
			{
				return Result.Success;
			}
			// The area is kept in state, trimmed, so the search can be repeated when an action
			// applet closes.
			SaveStateValue("StockArea", Converter.CastToString(GetControlValue("ebStockArea")).Trim());
			return SearchOnReturnFromAction();
		}

		/// <summary>Lists the stock items of the stock area searched last (an action applet runs it when it closes).</summary>
		public Result SearchOnReturnFromAction()
		{
			DBOperativeCollection wheres = new DBOperativeCollection();
			wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, GetStateValue("StockArea")));
			// Deleted buckets are left out.
			wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
			DataTable rows;
			Result result = Component.Search(typeof(StockInformation).FullName, wheres, false, Columns.Select(c => c[1]).ToList(), out rows);
			if (result.HasFailed)
			{
				return result;
			}
			// Search returns the columns in the order requested, so column i takes the grid name
			// of Columns[i]; reordering Columns keeps them paired.
			for (int i = 0; i < Columns.Length; i++)
			{
				rows.Columns[i].ColumnName = Columns[i][0];
			}
			// Available is on hand less reserved (10 on hand, 3 reserved gives 7). Ordinal 5
			// places it between gcQtyOnHand and gcQtyReserved.
			rows.Columns.Add("gcQtyAvail", typeof(double), "gcQtyOnHand - gcQtyReserved").SetOrdinal(5);
			rows.DefaultView.Sort = "gcPartNum, gcLocation";
			GridState grid = new GridState(StockGrid);
			result += grid.AddData(rows);
			return result + SetControlValue(StockGrid, grid) + SearchRequisitionLines();
		}

		/// <summary>Lists the open requisition lines whose part the stock area searched stocks, with the stock of its primary location there.</summary>
		Result SearchRequisitionLines()
		{
			DBOperativeCollection wheres = new DBOperativeCollection();
			// Approved, Open for Issuing, Filling and Partially Issued.
			wheres.Add(new IDOperativeByCommonID("MaterialsManagement", "LineItemSingle.Status", ComparisonOperator.In, OpenLineStates));
			DataTable rows;
			Result result = Component.Search(typeof(LineItemSingle).FullName, wheres, false, LineColumns.Select(c => c[1]).ToList(), out rows);
			if (result.HasFailed)
			{
				return result;
			}
			for (int i = 0; i < LineColumns.Length; i++)
			{
				rows.Columns[i].ColumnName = LineColumns[i][0];
			}
			rows.Columns.Add("gcQtyOnHand", typeof(double));
			rows.Columns.Add("gcQtyAvail", typeof(double));
			// The rows are copied first because rows are removed inside the loop, and removing
			// from a collection being enumerated throws.
			foreach (DataRow row in rows.Rows.Cast<DataRow>().ToList())
			{
				// A line fully issued (5 of 5, or more) has nothing left to fill.
				if (Converter.CastToDouble(row["gcQtyIssued"]) >= Converter.CastToDouble(row["gcReqQty"]))
				{
					rows.Rows.Remove(row);
					continue;
				}
				StockInformation stock = new StockInformation();
				wheres = new DBOperativeCollection();
				// Only the part's primary location in the searched area counts; a line whose part
				// has none there is dropped.
				wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, GetStateValue("StockArea")));
				wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, row["gcPartNum"]));
				wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, "Y"));
				wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
				// A failed load is added to the result but does not stop the loop.
				result += stock.Load(wheres);
				if (stock.IsNoDataFound)
				{
					rows.Rows.Remove(row);
					continue;
				}
				row["gcQtyOnHand"] = stock.QuantityOnHand;
				row["gcQtyAvail"] = stock.QuantityAvailable;
			}
			rows.DefaultView.Sort = "gcRequisitionNum, gcLineItem";
			GridState grid = new GridState(LineGrid);
			result += grid.AddData(rows);
			return result + SetControlValue(LineGrid, grid);
		}

		/// <summary>Rule of the action buttons: opens the action's Materials Manager applet over the chosen stock items
		/// (PO Receipt over the stock area alone), this applet its parent.</summary>
		public Result OpenAction()
		{
			// "btnTransfer" gives "Transfer" and the moniker
			// Welririx.Inventory.Transactions.MaterialsManagerTransferApplet.
			string action = VContext.SourceID.Substring("btn".Length);
			string moniker = "Welririx.Inventory.Transactions.MaterialsManager" + action + "Applet";
			string stockArea = Converter.CastToString(GetStateValue("StockArea"));
			if (action == "POReceipt")
			{
				// PO Receipt needs no chosen stock items.
				return CallChildApplet(moniker, null, stockArea, VContext.InstanceId);
			}
			GridState grid = GetControlValue(StockGrid) as GridState;
			if (grid == null || grid.SelectedRows.Count == 0)
			{
				return OpenMessageBox(LoadLocalString("SelectStockItems"));
			}
			// The keys come from gcKey, the first column of Columns.
			List<int> stockItems = grid.SelectedRows.Select(r => Converter.CastToInt(r.Cells["gcKey"].Value)).ToList();
			return CallChildApplet(moniker, null, stockItems, stockArea, VContext.InstanceId);
		}

		/// <summary>Rule of the requisition line buttons (btn + action + Lines): opens the action's Materials Manager applet to fill the chosen lines
		/// (Receipt as the lines' replenishment; Direct Shipment, which fills lines only, without that flag).</summary>
		public Result OpenFulfillment()
		{
			// This cuts "btn" from the front and "Lines" from the end: "btnReceiptLines" (15
			// characters) gives Substring(3, 7), "Receipt".
			string action = VContext.SourceID.Substring("btn".Length, VContext.SourceID.Length - "btnLines".Length);
			GridState grid = GetControlValue(LineGrid) as GridState;
			if (grid == null || grid.SelectedRows.Count == 0)
			{
				return OpenMessageBox(LoadLocalString("SelectRequisitionLines"));
			}
			if (action == "DirectShipment")
			{
				return CallChildApplet("Welririx.Inventory.Transactions.MaterialsManagerDirectShipmentApplet", null, grid.SelectedRows,
					Converter.CastToString(GetStateValue("StockArea")), VContext.InstanceId);
			}
			// The true before the instance ID marks the lines as replenishment; the argument order
			// must match the child applet's.
			return CallChildApplet("Welririx.Inventory.Transactions.MaterialsManager" + action + "Applet", null, grid.SelectedRows,
				Converter.CastToString(GetStateValue("StockArea")), true, VContext.InstanceId);
		}
	}
}
