/*
 * Reserves parts in a stock area through a modal page and then lists the reserve transactions it
 * created. One of the InitView overloads stores either requisition grid rows (fulfillment) or
 * stock information keys, and opens Reserve.aspx or ReserveFulfillment.aspx. On that first page,
 * InitialLoad builds the editable grid, and OnRowEdit checks each edited reserved quantity.
 * MaterialsManagerSaveReserve turns every grid row into a PartReserveTransaction inside one
 * database transaction and, on success, switches to FinishTransaction.aspx, where InitialLoad
 * renders the saved list. The fields travel between postbacks through the three state-setting
 * overrides, which must use the same keys.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.AppletManager;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Reflection;
using Welririx.GIS;
using Welririx.Inventory;
using Welririx.Inventory.FixedAssets;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using static Welririx.UI.Web.Controls.GridState;
using Label = Welririx.UI.Web.Controls.Label;
using Welririx.UI.Web.Events;
using Welririx.WorkManagement;
using Welririx.CRM;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Questions;
using Welririx.Resources;
using Welririx.Core.AlertSubscription;
using Welririx.Fieldwork;
using Welririx.Properties;
using Welririx.Service;

namespace Welririx.Inventory.Transactions
{
	/// <summary>Applet for reserving parts</summary>
	public class MaterialsManagerReserveApplet: TransactionsApplet
 {
	 // Private fields:
	 private const string m_BO_ReserveTransaction = "PartReserveTransaction";

	 /// <summary>
	 /// Requisition grid rows passed in for fulfillment; read only when m_isFulfillment is true.
	 /// </summary>
	 protected GridRowCollection	 m_SelectedRows;
	 /// <summary>
	 /// Stock area applied to the header component and used as a filter when finding stock
	 /// information during fulfillment.
	 /// </summary>
	 protected string	 m_StockAreaID = "";
	 /// <summary>
	 /// One ArrayList per saved reserve holding transaction number, part number and quantity in
	 /// that order; the finish page reads them by index.
	 /// </summary>
	 private ArrayList	 m_Transactions;
	 protected bool	 m_isFulfillment;
	 /// <summary>
	 /// Parent applet handed back to CloseModalView when this view closes.
	 /// </summary>
	 protected string	 m_ParentId;
	 /// <summary>
	 /// Stock information keys, one grid row per key, used when not fulfilling.
	 /// </summary>
	 protected List<int>	 _stockItems;

	 /// <summary>SetDefaultValues</summary>
	 /// <returns>Result</returns>
	 protected override Result SetDefaultValues() 
		{
		Result result = Result.Success; 
		result = result + base.SetDefaultValues();
		
		// Registers the header reserve component; its comments, stock area, reserver, work order,
		// group project, service request and date are copied onto every row transaction at save
		// time.
		this.CompList.Add("Welririx.Inventory.PartReserveTransaction", m_BO_ReserveTransaction);
		return result;
	}

	 /// <summary>Get url path of ASPX page.</summary>
	 protected override string PageUrl
						{
		get
			{
			// Non-fulfillment page; the fulfillment overload opens ReserveFulfillment.aspx
			// instead.
			return this.PagePath + "/MaterialsManager/Reserve.aspx";
		}
	}
	/// <summary>SaveStateSettings</summary>
	protected override void SaveStateSettings()
	{
		// Each key saved here must match the key read in RetrieveStateSettings and cleared in
		// CleanUpStateSettings.
		SaveStateValue("mSelectedRows", this.m_SelectedRows);
		SaveStateValue("mStockAreaID", this.m_StockAreaID);
		SaveStateValue("mTransactions", this.m_Transactions);
		SaveStateValue("mIsFulfillment", this.m_isFulfillment);
		SaveStateValue("mParentId", this.m_ParentId);
		SaveStateValue("stockItems", this._stockItems);

		// Save state from base classes.
		base.SaveStateSettings();
	}

	/// <summary>Retrieves the state settings.</summary>
	/// <returns></returns>
	protected override Result RetrieveStateSettings()
	{
		this.m_SelectedRows = (GridRowCollection)this.GetStateValue("mSelectedRows");
		this.m_StockAreaID = (string)this.GetStateValue("mStockAreaID");
		this.m_Transactions = (ArrayList)this.GetStateValue("mTransactions");
		this.m_isFulfillment = (bool)this.GetStateValue("mIsFulfillment");
		this.m_ParentId = (string)this.GetStateValue("mParentId");
		this._stockItems = (List<int>)this.GetStateValue("stockItems");

		return base.RetrieveStateSettings();
	}

	/// <summary>Cleans up the state settings.</summary>
	protected override void CleanUpStateSettings()
	{
		// Cleans up any state that this applet has.
		base.CleanUpStateSettings();
		
		// The base cleanup runs first, then the keys saved by this applet are removed.
		this.ClearStateValue("mStockAreaID");
		this.ClearStateValue("mSelectedRows");
		this.ClearStateValue("mTransactions");
		this.ClearStateValue("mIsFulfillment");
		this.ClearStateValue("mParentId");
		this.ClearStateValue("stockItems");
	}

	/// <summary>Open Transactions Applet</summary>
 /// <param name="stockAreaName">Stock Area Name</param>
 /// <returns></returns>
public Result InitView(List<int> stockItems, string stockAreaName, string ParentId)
{
    // Opens the non-fulfillment view from stock information keys; m_SelectedRows is left
    // unchanged.
    Result result = Result.Success;

    this.m_ParentId = ParentId;
    this.m_isFulfillment = false;
    this.m_StockAreaID = stockAreaName;
    this._stockItems = stockItems;

    // The modal window is 1000 by 636, the same size as in the other overload.
    result = result + OpenModalWindow(this.PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
    return result;
}


 /// <summary>Open Transactions Applet</summary>
 /// <param name="selectedRows">Selected Parts Rows</param>
 /// <param name="sStockAreaID">Stock Area Name</param>
 public Result InitView(GridRowCollection selectedRows, string sStockAreaID, bool bIsFulfillment, string ParentId)
 {
	 // Records the parent for DefaultCloseRule, then delegates the rest to the three-argument
	 // overload.
	 this.m_ParentId = ParentId;
	 return InitView(selectedRows, sStockAreaID, bIsFulfillment);

 }


 /// <summary>Open Transactions Applet</summary>
 /// <param name="selectedRows">Selected Parts Rows</param>
 /// <param name="sStockAreaID">Stock Area Name</param>
 /// <returns></returns>
		public Result InitView(GridRowCollection selectedRows, string sStockAreaID, bool isFulfillment)
		{
			Result result = Result.Success;

			// The fulfillment flag selects the page; the same flag later picks the grid columns
			// and the save path.
			if (isFulfillment)
			{
				result = result + this.OpenModalWindow(this.PagePath +
					"/MaterialsManager/ReserveFulfillment.aspx", 1000, 636, LoadLocalString("WindowTitle"));
			}
			else
			{
				result = result + this.OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
			}

			// State is stored after the window is requested, so InitialLoad on the new page sees
			// these values.
			this.m_isFulfillment = isFulfillment;
			this.m_SelectedRows = selectedRows;
			this.m_StockAreaID = sStockAreaID;

			return result;
		}

	 /// <summary>InitialLoad</summary>
	 /// <returns>Result</returns>
	 protected override Result InitialLoad() 
		{		
		Result	 result = Result.Success; 

		result = result + base.InitialLoad();

		// First page load process.
		if (this.Page.ViewPage.Contains("FinishTransaction"))
			{
			// Finish page: shows one positioned text line per transaction saved by
			// MaterialsManagerSaveReserve.
			GroupBox grpBoxList = (GroupBox)this.FindControl("gbList");
			Label	 lbl = (Label)this.FindControl("lblCount");
			lbl.Text = this.m_Transactions.Count.ToString();

			if (this.m_Transactions != null && grpBoxList != null)
			{
				// Vertical offset in pixels, also used to make control IDs unique; rows sit at 35,
				// 80, 125 and so on.
				int iLabelPositionSeq =  35;

				string sText = "";

				for (int i = 0; i < this.m_Transactions.Count; ++i)
				{
					ArrayList row = (ArrayList)this.m_Transactions[i];

					// Create template control
					TextTemplate ttControl = new TextTemplate();
					ttControl.ID = "tt" + iLabelPositionSeq.ToString();
					// The localized template gets quantity (row[2]) and part number (row[1]); the
					// transaction number (row[0]) goes into the embedded label below.
					result = result + this.LoadLocalString(ref sText, m_RES_TRANSACTION, "{0}", row[2].ToString(), row[1].ToString());
					ttControl.Template = sText;
					ttControl.Style.Add("POSITION", "absolute");
					ttControl.Style.Add("LEFT", "20px");
					ttControl.AllowInternalLineBreak = false;

					string sTop = iLabelPositionSeq.ToString() + "px";   
					ttControl.Style.Add("TOP", sTop);
					ttControl.Width = 600;

					Label label = new Label();
					label.ID = "lbl" + iLabelPositionSeq.ToString();
					label.Text = row[0].ToString();
                    // Clicking the label runs OpenReserveInfoviewer, which reads this label's
                    // value through its source ID.
                    label.InfoViewer = "OpenReserveInfoviewer";

					ttControl.Labels.Add(label);

					// Label next position
					iLabelPositionSeq += 45; // for every label increment 45
					grpBoxList.Controls.Add(ttControl);

				}
			}
		}
		else // Load first page
		{
			// First page: the header component takes the stock area chosen by InitView.
			IPartReserveTransaction reserveTrans = (IPartReserveTransaction)this.CompList.GetByID(m_BO_ReserveTransaction);

			reserveTrans.StockArea.StockArea = this.m_StockAreaID;
			EditBox ebDate = (EditBox)this.FindControl("ebDate");
			if (ebDate != null)
			{
				// Defaults the transaction date to the server's current date.
				ebDate.Value = ServerApplication.GetDateNow();
			}

			Grid grid = (Grid)this.FindControl("gReserve");

			//Create table
			DataTable dataTable = new DataTable();
			// These column names are read again in MaterialsManagerSaveReserve and OnRowEdit, so
			// renaming one breaks both.
			dataTable.Columns.Add("gcPartNumber", typeof(string));
			dataTable.Columns.Add("gcDescription", typeof(string));
			dataTable.Columns.Add("gcReservedQty", typeof(double));
			dataTable.Columns.Add("gcAvailableQty", typeof(double));
			dataTable.Columns.Add("gcQtyOnHand", typeof(double));
			dataTable.Columns.Add("gcPriority", typeof(string));
			dataTable.Columns.Add("gcLocation", typeof(string));
			dataTable.Columns.Add("gcKey", typeof(int));
			dataTable.Columns.Add("gcUOS", typeof(string));
			// Fulfillment adds three columns, so fulfillment rows carry 12 values and stock rows
			// 9, in column order.
			if (this.m_isFulfillment)
			{
				dataTable.Columns.Add("gcRequisitionNum", typeof(int));
				dataTable.Columns.Add("gcLineItemNum", typeof(int));
				dataTable.Columns.Add("gcRequestedQty", typeof(double));
			}

			// Row counter; only the stock branch uses it, as the gcKey value (1, 2, 3 and so on).
			int iRow = 1;
			#region Fulfillment
			IPartCatalog part = (IPartCatalog)this.NewComponent("Welririx.Inventory.PartCatalog");

			if (this.m_isFulfillment)
			{
				foreach (GridRow row in this.m_SelectedRows)
				{
					// The same part component is cleared and reloaded for each row to obtain its
					// stock unit of measure.
					result = result + part.Clear();
					part.PartNumber = row.Cells["gcPartNum"].Value.ToString();
					result = result + part.Load();
					// Reserved quantity starts at 0, and gcKey holds the requisition line item key
					// that the save step uses to link the reserve.
					dataTable.Rows.Add(new object[] { row.Cells["gcPartNum"].Value.ToString(), row.Cells["gcDescription"].Value.ToString(), 0, 
						Converter.CastToDouble(row.Cells["gcQtyAvail"].Value), Converter.CastToDouble(row.Cells["gcQtyOnHand"].Value), "", "",  Converter.CastToInt(row.Cells["gcLineItemKey"].Value),
						part.StockUnitOfMeasure.Code, Converter.CastToInt(row.Cells["gcRequisitionNum"].Value), Converter.CastToInt(row.Cells["gcLineItem"].Value), 
						Converter.CastToDouble(row.Cells["gcReqQty"].Value)});

				iRow++;
				}
			}
			#endregion
			#region Single_Stock
			else
			{
				// One stock information component is reused, reloaded by key on each pass.
				IStockInformation stockInfo = this.NewComponent<IStockInformation>();
				
				foreach (int iStockKey in this._stockItems)
				{
					stockInfo.StockInformationKey = iStockKey;
					result += stockInfo.LoadByKey();
					dataTable.Rows.Add(new Object[]
			                              {
			                                  stockInfo.Part.PartNumber, stockInfo.Part.Description, 0,
			                                  stockInfo.QuantityAvailable, stockInfo.QuantityOnHand,
			                                  "", stockInfo.StockLocation.LocationName, iRow, stockInfo.Part.StockUnitOfMeasure.Code
			                              });

					iRow++;
				}
			}
			#endregion
			if (grid != null)
			{
				// Without the gReserve grid the table is built but never shown.
				result = result + grid.AddData(dataTable);
			}
		}

		return result;
	}
	/// <summary>This function create or update a reserve transaction. </summary>
	/// <returns>Result</returns>
	public Result MaterialsManagerSaveReserve()
	{
		Result result = Result.Success;
		// Grid rows here include the reserved quantities edited through OnRowEdit.
		GridState gridState = (GridState)this.GetControlValueContaining("gReserve");

		IPartReserveTransaction componentToClone = (IPartReserveTransaction)this.CompList.GetByID(m_BO_ReserveTransaction);
		// A single component serves every row, so all reserves share the SaveReserve database
		// transaction and commit or roll back together.
		IPartReserveTransaction reserveTrans = (IPartReserveTransaction)this.NewComponent("Welririx.Inventory.PartReserveTransaction");
		result = result + reserveTrans.BeginTransaction("SaveReserve");
		string sPart;
		double dAvailable;
		double dReservedQty;
		string sPriority;
		string sLocation = "";
		// Failed page validation marks an error from the start, so no row is reserved and the
		// transaction rolls back.
		bool bIsErrorMsg = !this.ValidatePageControls();

		// Reset on every save, so the finish page lists only this save's transactions.
		if (this.m_Transactions == null)
		{
			this.m_Transactions = new ArrayList();
		}
		else
		{
			this.m_Transactions.Clear();
		}

		IStockInformationCollection col = (IStockInformationCollection)this.NewComponent("Welririx.Inventory.StockInformationCollection");
		DBOperativeCollection operativeCollection = new DBOperativeCollection();

		foreach (DataRow row in gridState.Data.Table.Rows)
		{
			ArrayList rowList = new ArrayList();

			sPart = row["gcPartNumber"].ToString();
			dAvailable = Converter.CastToDouble(row["gcAvailableQty"]);
			dReservedQty = Converter.CastToDouble(row["gcReservedQty"]);
			sPriority = row["gcPriority"].ToString();

			// Clears the previous row's values before this row is filled.
			result = result + reserveTrans.Clear();

			if (this.m_isFulfillment)
			{
				// Fulfillment links the reserve to the requisition line item and finds the
				// undeleted primary-location stock record for this part in the stock area; if none
				// is found, stock information is not loaded.
				reserveTrans.RequisitionLineItem.LineItemSingleKey = Converter.CastToInt(row["gcKey"]);
				operativeCollection.Clear();
				operativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.EqualsTo, this.m_StockAreaID));
				operativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.EqualsTo, sPart));
				operativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.EqualsTo, 0));
				operativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.EqualsTo, 'Y'));

				result = result + col.Load(operativeCollection);
				if (result.IsSuccess && col.Count > 0)
				{
					reserveTrans.StockInformation.StockInformationKey = Converter.CastToInt(col[0].GetProperty("StockInformationKey"));
					result = result + reserveTrans.StockInformation.Load();
				}

			}
			else
			{
				sLocation = row["gcLocation"].ToString();
			}

			// Header values typed on the page are copied onto every row transaction.
			reserveTrans.Comments = componentToClone.Comments;
			reserveTrans.StockArea = componentToClone.StockArea;
			reserveTrans.ReservedBy = componentToClone.ReservedBy;
			reserveTrans.WorkOrder.WorkOrderNumber = componentToClone.WorkOrder.WorkOrderNumber;
			reserveTrans.GroupProject.GroupProjectKey = componentToClone.GroupProject.GroupProjectKey;
			reserveTrans.ServiceRequestNumber.ServiceRequestNumber = componentToClone.ServiceRequestNumber.ServiceRequestNumber;

			reserveTrans.TransactionDateTime = componentToClone.TransactionDateTime;
			reserveTrans.TransactionBy.EmployeeID = this.CurrentUser.Employee.EmployeeID;
			// An empty priority cell leaves the cleared priority untouched.
			if (sPriority.Length > 0)
			{
				reserveTrans.Priority.Code = sPriority;
			}
			reserveTrans.Quantity = dReservedQty;
			reserveTrans.StockArea.IsDeleted = 0;
			// Reloads the stock area by ID, marked as not deleted, before the stock information is
			// resolved from it.
			result += reserveTrans.StockArea.LoadByID();
			
			if (this.m_isFulfillment == false)
			{
				// Non-fulfillment resolves stock information from stock area, part number and the
				// location name in the grid row.
				reserveTrans.StockInformation.StockArea = reserveTrans.StockArea;
				reserveTrans.StockInformation.StockArea.IsDeleted = 0;
				result = result + reserveTrans.StockInformation.StockArea.Load();

				reserveTrans.StockInformation.Part.PartNumber = sPart;
				reserveTrans.StockInformation.Part.IsDeleted = 0;
				result = result + reserveTrans.StockInformation.Part.Load();

				reserveTrans.StockInformation.StockLocation.IsDeleted = 0;
				reserveTrans.StockInformation.StockLocation.StockArea = reserveTrans.StockArea;
				reserveTrans.StockInformation.StockLocation.LocationName = sLocation;
				result = result + reserveTrans.StockInformation.StockLocation.LoadByID();

				reserveTrans.StockInformation.IsDeleted = 0;
				result = result + reserveTrans.StockInformation.Load();
			}

			// The part always comes from the resolved stock information, not from the grid text.
			reserveTrans.Part = reserveTrans.StockInformation.Part;

			if (result.IsSuccess)
			{
				// Validation to make sure that Inventory fill 
				// request one box at a time.
				if (!this.m_isFulfillment && !(
					(reserveTrans.WorkOrder.WorkOrderNumber >1 && reserveTrans.GroupProject.GroupProjectKey <=1 && reserveTrans.ServiceRequestNumber.ServiceRequestNumber <=1) ||
					(reserveTrans.WorkOrder.WorkOrderNumber <=1 && reserveTrans.GroupProject.GroupProjectKey >1 && reserveTrans.ServiceRequestNumber.ServiceRequestNumber <=1) ||
					(reserveTrans.WorkOrder.WorkOrderNumber <=1 && reserveTrans.GroupProject.GroupProjectKey <=1 && reserveTrans.ServiceRequestNumber.ServiceRequestNumber >1) ||
					(reserveTrans.WorkOrder.WorkOrderNumber <=1 && reserveTrans.GroupProject.GroupProjectKey <=1 && reserveTrans.ServiceRequestNumber.ServiceRequestNumber <=1)))
				{
					string fillRequestText = "FillOneBox"; 
					this.LoadLocalString(ref fillRequestText, fillRequestText); 
					CmdSetValidationMsg cmdMsg = new CmdSetValidationMsg("GroupBox1", fillRequestText); 
					this.Page.AddCommand(cmdMsg); 
					bIsErrorMsg = true;
				}

				if (!bIsErrorMsg)
				{

					// Rows left at the default quantity of 0 are skipped, not saved.
					if (reserveTrans.Quantity > 0)
					{
						try
						{
							reserveTrans.ProcessCollectionsRecursively = true;
							double dCurrentOnHand = 0;
							// The assignment replaces the accumulated result, so later checks see
							// this AddReserve outcome.
							result = reserveTrans.AddReserve(ref dCurrentOnHand, true);
							// The entry is recorded before success is checked; after a failure the
							// save rolls back and the finish page is not shown.
							rowList.Add(reserveTrans.TransactionNumber);
							rowList.Add(reserveTrans.Part.PartNumber);
							rowList.Add(reserveTrans.Quantity);
							this.m_Transactions.Add(rowList);

							if (!(result.IsSuccess))
							{
								bIsErrorMsg = true;
							}
						}

							catch (Exception e)
						{
							// Exceptions are shown to the user and turn into a rollback, not a
							// crash.
							this.OpenErrorBox(e);
							bIsErrorMsg = true;
						}
					}
				}

			}
			else
			{
				bIsErrorMsg = true;
			}

		}

		// Commits only when every row succeeded; the view then switches to the finish page, whose
		// InitialLoad renders m_Transactions.
		if (result.IsSuccess && !bIsErrorMsg)
		{
			result = result + reserveTrans.CommitTransaction("SaveReserve");

			result = result + this.SetViewPage(this.PagePath + "/MaterialsManager/FinishTransaction.aspx");
		}
		else
		{
			// Any failure rolls back all rows, and the user stays on the entry page.
			result = result + reserveTrans.RollBackTransaction("SaveReserve");
		}

		return result;
	}
	/// <summary>OnRowEdit</summary>
	/// <returns>Result</returns>
	public Result OnRowEdit() 
		{
			Result result = Result.Success;
			bool isFailValidation = false;
			GridState gridState = (GridState)this.GetControlValueContaining("gReserve");
			bool isToSynchronizeData = true;

			// Only the first updated row is checked, as the grid edits one record at a time.
			if (gridState.UpdatedRows.Count > 0)
			{
			    double dReservedQty = Converter.CastToDouble(gridState.UpdatedRows[0].Cells["gcReservedQty"].Value);
			    double dAvailableQty = Converter.CastToDouble(gridState.UpdatedRows[0].Cells["gcAvailableQty"].Value);

			    // Quantities below 1 are rejected, so 0.5 fails as well as negatives.
			    if (dReservedQty < 1)
				{
					string str = "NegativeReserveQty";
					result = result + LoadLocalString(ref str, str);
					result = result + this.SetValidationMessage("gReserve!gcReservedQty", str);

					isFailValidation = true;
					isToSynchronizeData = false;
				}
				
				// Both checks can fail on the same row; each sets the same cell message.
				if (dAvailableQty < dReservedQty)
				{
					string str = "NotEnoughQty";
					result = result + LoadLocalString(ref str, str);
					result = result + this.SetValidationMessage("gReserve!gcReservedQty", str);

					isFailValidation = true;
					isToSynchronizeData = false;
				}

				if (isFailValidation)
				{
					// A rejected edit resets the editor's reserved quantity to 0, and the edit is
					// not accepted.
					gridState.SetCellValue("_EDITOR_RECORD_", gridState.Columns["gcReservedQty"], 0);
				}
			}
			
			if(isToSynchronizeData)
			{
				// Accept, synchronize, then refresh; a failed validation skips all three.
				result = result + gridState.AcceptEdits();
				result = result + gridState.SynchronizeDataView("");
				result = result + gridState.Refresh(true);
			}

			return result;
		}

	public Result OpenReserveInfoviewer()
	{
		Result        result      = Result.Success;
		// The clicked label's value, a transaction number from the finish page, is passed to the
		// info viewer applet.
		string        sTransaction = this.GetControlValueContaining(this.VContext.SourceID).ToString();
		if (sTransaction != null)
		{
			result = result + this.CallChildApplet(
				"Welririx.Inventory.Transactions.TransactionInfoViewerApplet",
				null, sTransaction );
		}
		return result;
	}
	/// <summary>CancelButton click event.</summary>
	/// <returns>Result</returns>
	public override Result DefaultCloseRule()
	{
				// Closes the modal and asks the parent applet to run SearchOnReturnFromAction.
				return this.CloseModalView(this.m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction", null);
	}
 }
}
