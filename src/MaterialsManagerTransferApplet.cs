/*
 * Runs a modal screen that moves stocked parts between stock areas, either as a plain transfer of
 * chosen stock records or as fulfillment of requisition line items. InitView opens the window and
 * stores the selection, and InitialLoad fills the editing grid or, on the finish page, lists the
 * transactions created. Saving starts in MaterialsManagerPreSaveTransfer, which queues serialized
 * or lot-tracked stock records in LotStockParts and opens one tracking popup per record; each
 * popup returns to MaterialsManagerReturnFromPreSaveTransfer, which stores the chosen numbers and
 * opens the next popup or calls MaterialsManagerSaveTransfer once the queue is empty. The save
 * writes row transfers inside one database transaction and commits only if no row failed. Fields
 * survive between requests only through the SaveStateSettings, RetrieveStateSettings and
 * CleanUpStateSettings trio, so a new field needs an entry in all three.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Unit = System.Web.UI.WebControls.Unit;

namespace Welririx.Inventory.Transactions
{
	public class MaterialsManagerTransferApplet : TransactionsApplet
	{
		/// <summary>
		/// Component-list ID of the header transfer registered in SetDefaultValues; its budget,
		/// date, area, reason and comment values are copied onto every row transfer during the
		/// save.
		/// </summary>
		private const string m_BO_TransferTransaction = "TransferTransaction";

		/// <summary>
		/// Rows chosen in the calling grid; fulfillment mode reads requisition columns such as
		/// gcPartNum, gcRequisitionNum and gcLineItemKey from them in InitialLoad.
		/// </summary>
		protected GridState.GridRowCollection m_SelectedRows;

		/// <summary>
		/// The source area's StockArea value, not a numeric key: it is assigned to the header's
		/// StockArea.StockArea and used as an equality filter on
		/// StockInformation.StockArea.StockArea.
		/// </summary>
		protected string m_StockAreaID;

		/// <summary>
		/// Picks the branch taken in InitialLoad, the save, the pre-save and row validation, and in
		/// InitView which page the window opens.
		/// </summary>
		protected bool m_IsFulfillment;

		/// <summary>
		/// Each entry is an ArrayList holding transaction number, part number and quantity at
		/// indexes 0, 1 and 2, written by the save and read back by the finish page.
		/// </summary>
		private ArrayList m_Transactions;

		/// <summary>
		/// Maps a part number to the object[,] tracked-number data built from a popup's selection;
		/// the save hands it to AddTransfer and the finish page prints it.
		/// </summary>
		private Hashtable m_htTrackedParts;
		/// <summary>
		/// View ID of the parent that DefaultCloseRule returns to.
		/// </summary>
		protected string m_ParentId;

	    /// <summary>
	    /// Stock information keys that plain-transfer mode loads into the grid, one row per key
	    /// that loads.
	    /// </summary>
	    protected List<int> _stockItems;

	    /// <summary>
	    /// Queue of stock information keys still awaiting a tracking popup, each with the popup
	    /// kind it needs; OpenLotStockPartPopup removes one entry per popup.
	    /// </summary>
	    private Dictionary<int, LotSerializeStatus> LotStockParts = new Dictionary<int, LotSerializeStatus>();

		/// <summary>
		/// Page for plain transfers; fulfillment opens TransferFulfillment.aspx instead, chosen in
		/// InitView.
		/// </summary>
		protected override string PageUrl => base.PagePath + "/MaterialsManager/Transfer.aspx";

	    public MaterialsManagerTransferApplet()
		{
		}

		/// <summary>
		/// Registers the header transfer component so CompList.GetByID(m_BO_TransferTransaction)
		/// finds it in InitialLoad, the pre-save and the save.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result += base.SetDefaultValues();
			base.CompList.Add("Welririx.Inventory.TransferTransaction", m_BO_TransferTransaction);
			return result;
		}

		/// <summary>
		/// Keys written here must match those read in RetrieveStateSettings and cleared in
		/// CleanUpStateSettings.
		/// </summary>
		protected override void SaveStateSettings()
		{
			SaveStateValue("mSelectedRows", m_SelectedRows);
			SaveStateValue("mStockAreaID", m_StockAreaID);
			SaveStateValue("mIsFulfillment", m_IsFulfillment);
			SaveStateValue("mTransactions", m_Transactions);
			SaveStateValue("SV_TrackedParts", m_htTrackedParts);
			SaveStateValue("mParentId", m_ParentId);
            SaveStateValue("stockItems", _stockItems);
            SaveStateValue("LotStockParts", LotStockParts);
            base.SaveStateSettings();
		}

		protected override Result RetrieveStateSettings()
		{
			// The casts assume each key was stored by SaveStateSettings with the same type.
			m_SelectedRows = (GridState.GridRowCollection)GetStateValue("mSelectedRows");
			m_StockAreaID = (string)GetStateValue("mStockAreaID");
			m_IsFulfillment = (bool)GetStateValue("mIsFulfillment");
			m_Transactions = (ArrayList)GetStateValue("mTransactions");
			m_htTrackedParts = (Hashtable)GetStateValue("SV_TrackedParts");
			m_ParentId = (string)GetStateValue("mParentId");
		    _stockItems = (List<int>) GetStateValue("stockItems");
		    LotStockParts = GetStateValue<Dictionary<int, LotSerializeStatus>>("LotStockParts");
		    return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("mStockAreaID");
			ClearStateValue("mSelectedRows");
			ClearStateValue("mIsFulfillment");
			ClearStateValue("mTransactions");
			ClearStateValue("SV_TrackedParts");
			ClearStateValue("mParentId");
            ClearStateValue("stockItems");
            ClearStateValue("LotStockParts");
        }



		/// <summary>
		/// Stores the parent view ID for DefaultCloseRule, then runs the common initialisation.
		/// </summary>
		public Result InitView(GridState.GridRowCollection selectedRows, string sStockAreaID, bool bIsFulfillment, string ParentId)
		{
			m_ParentId = ParentId;
			return InitView(selectedRows, sStockAreaID, bIsFulfillment);
		}

		/// <summary>
		/// Opens the modal window and records the selection; in plain mode the stock keys are taken
		/// from the rows, while fulfillment keeps the rows themselves for InitialLoad.
		/// </summary>
		public Result InitView(GridState.GridRowCollection selectedRows, string sStockAreaID, bool bIsFulfillment)
		{
			Result result = Result.Success;
			// Both pages open at 1000 by 636 with the same localized title; only the page path
			// differs by mode.
			result = ((!bIsFulfillment) ? (result + OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"))) : (result + OpenModalWindow(base.PagePath + "/MaterialsManager/TransferFulfillment.aspx", 1000, 636, LoadLocalString("WindowTitle"))));
			m_SelectedRows = selectedRows;
			m_StockAreaID = sStockAreaID;
			m_IsFulfillment = bIsFulfillment;
			if (!bIsFulfillment)
			{
				// In plain mode the caller's gcKey column must hold stock information keys, which
				// InitialLoad later loads one by one.
				_stockItems = selectedRows.ConvertAll(row => Converter.CastToInt(row.Cells["gcKey"].Value));
			}
			return result;
		}

	    /// <summary>
	    /// Entry for callers that already hold stock information keys; this path always uses
	    /// plain-transfer mode.
	    /// </summary>
	    public Result InitView(List<int> stockItems, string stockAreaName,string ParentId)
	    {
	        Result result = Result.Success;
	        m_ParentId = ParentId;
	        m_StockAreaID = stockAreaName;
	        _stockItems = stockItems;
	        m_IsFulfillment = false;
	        result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
            return result;
	    }

		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();
		    // The finish page, set by a successful save, lists results; any other page builds the
		    // editing grid.
		    if (Page.ViewPage.Contains("FinishTransaction"))
		    {
		        var groupBox = (GroupBox) FindControl("gbList");
		        var lblCount = (Label) FindControl("lblCount");
		        lblCount.Text = m_Transactions.Count.ToString();
		        if (m_Transactions != null && groupBox != null)
		        {
		            // vertPos is both the vertical offset and the suffix of control IDs such as
		            // tt35 and lbl35. It starts at 35 and grows by 45 per transaction, plus 20
		            // when DisplayTrackedParts prints numbers: two plain entries sit at 35 and 80,
		            // but if the first has tracked numbers it moves to 55 and the second to 100.
		            int vertPos = 35;

		            var transactionText = "";
		            for (int i = 0; i < m_Transactions.Count; i++)
		            {
		                var transactionInfo = (ArrayList) m_Transactions[i];
		                var textTemplate = new TextTemplate();
		                textTemplate.ID = "tt" + vertPos;
		                // The literal "{0}" passed as the first argument keeps a placeholder in
		                // the text, which the transaction-number label added below fills; index 2
		                // is the quantity and index 1 the part number.
		                result += LoadLocalString(ref transactionText, m_TFR_TRANSACTION, "{0}", transactionInfo[2].ToString(),
		                    transactionInfo[1].ToString());
		                textTemplate.Template = transactionText;
		                textTemplate.Style.Add("POSITION", "absolute");
		                textTemplate.Style.Add("LEFT", "20px");
		                textTemplate.AllowInternalLineBreak = false;
		                string position = vertPos + "px";
		                textTemplate.Style.Add("TOP", position);
		                textTemplate.Width = Unit.Pixel(600);
		                var lblTransactionNumber = new Label();
		                lblTransactionNumber.ID = "lbl" + vertPos;
		                lblTransactionNumber.Text = transactionInfo[0].ToString();
		                // Clicking the number calls OpenTransferInfoviewer by name.
		                lblTransactionNumber.InfoViewer = "OpenTransferInfoviewer";
		                textTemplate.Labels.Add(lblTransactionNumber);
		                groupBox.Controls.Add(textTemplate);
		                if (m_htTrackedParts != null)
		                {
		                    // Tracked numbers are stored by part number, so index 1 of the entry
		                    // is the lookup key.
		                    DisplayTrackedParts(transactionInfo[1].ToString(), ref vertPos);
		                }
		                vertPos += 45;
		            }
		        }
		    }
		    else
		    {
		        // Seeds the header with the source area so the form shows it and later reads start
		        // from it.
		        var transferTransaction = (ITransferTransaction) CompList.GetByID(m_BO_TransferTransaction);
		        transferTransaction.StockArea.StockArea = m_StockAreaID;
		        var editBox = (EditBox) FindControl("ebDate");
		        if (editBox != null)
		        {
		            editBox.Value = ServerApplication.GetDateNow();
		        }
		        // In plain mode this 1-based counter becomes each row's gcKey, which
		        // OnLocationPopup matches against the grid's EditorKey.
		        int rowNumber = 1;
		        var grid = (Grid) FindControl("gTransfer");
		        var dataTable = new DataTable();
		        if (m_IsFulfillment)
		        {
		            // Fulfillment grid: gcKey holds the requisition line item key, gcDestStockArea
		            // the requesting area, and the quantity and cost columns start at 0.
		            dataTable.Columns.Add("gcPartNumber", typeof (string));
		            dataTable.Columns.Add("gcTransferQty", typeof (double));
		            dataTable.Columns.Add("gcAvailableQty", typeof (double));
		            dataTable.Columns.Add("gcDescription", typeof (string));
		            dataTable.Columns.Add("gcKey", typeof (int));
		            dataTable.Columns.Add("gcLocation", typeof (string));
		            dataTable.Columns.Add("gcUOS", typeof (string));
		            dataTable.Columns.Add("gcDestLocation", typeof (string));
		            dataTable.Columns.Add("gcRequisitionNum", typeof (int));
		            dataTable.Columns.Add("gcLineItemNum", typeof (int));
		            dataTable.Columns.Add("gcQtyOnHand", typeof (double));
		            dataTable.Columns.Add("gcTotalCost", typeof (double));
		            dataTable.Columns.Add("gcDestStockArea", typeof (string));
		            var partCatalog = (IPartCatalog) NewComponent("Welririx.Inventory.PartCatalog");
		            var stockInformation = (IStockInformation) NewComponent("Welririx.Inventory.StockInformation");
		            var dBOperativeCollection = new DBOperativeCollection();
		            // For each selected requisition line, the part and requisition are loaded to
		            // find the part's primary stock record in the requesting area, whose location
		            // becomes the destination location.
		            foreach (GridState.GridRow current in m_SelectedRows)
		            {
		                stockInformation.Clear();
		                result += partCatalog.Clear();
		                partCatalog.PartNumber = current.Cells["gcPartNum"].Value.ToString();
		                result += partCatalog.Load();
		                var requisition =
		                    (IRequisition) NewComponent("Welririx.Inventory.MaterialsManagement.Requisition");
		                requisition.RequisitionKey = Converter.CastToInt(current.Cells["gcRequisitionNum"].Value);
		                result += requisition.Load();
		                dBOperativeCollection.Clear();
		                // Filter: this part, part not deleted, the requisition's requesting area,
		                // area not deleted, primary location 'Y', stock record not deleted.
		                string id = "StockInformation.Part.PartKey";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal,
		                    partCatalog.PartKey));
		                id = "StockInformation.Part.IsDeleted";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id,
		                    ComparisonOperator.Equal, 0));
		                id = "StockInformation.StockArea.StockAreaKey";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id,
		                    ComparisonOperator.Equal, requisition.RequestingStockArea.StockAreaKey));
		                id = "StockInformation.StockArea.IsDeleted";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id,
		                    ComparisonOperator.Equal, 0));
		                id = "StockInformation.PrimaryLocation";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal,
		                    'Y'));
		                id = "StockInformation.IsDeleted";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal,
		                    0));
		                result += stockInformation.Load(dBOperativeCollection);
		                // Row order must match the columns above; transfer quantity starts at 0,
		                // source location is empty and total cost is 0.
		                dataTable.Rows.Add(current.Cells["gcPartNum"].Value.ToString(), 0,
		                    Converter.CastToDouble(current.Cells["gcQtyAvail"].Value),
		                    current.Cells["gcDescription"].Value.ToString(),
		                    Converter.CastToInt(current.Cells["gcLineItemKey"].Value), "",
		                    partCatalog.StockUnitOfMeasure.Code, stockInformation.StockLocation.LocationName,
		                    Converter.CastToInt(current.Cells["gcRequisitionNum"].Value),
		                    Converter.CastToInt(current.Cells["gcLineItem"].Value),
		                    Converter.CastToDouble(current.Cells["gcQtyOnHand"].Value), 0,
		                    requisition.RequestingStockArea.StockArea);
		                rowNumber++;
		            }
		        }
		        else
		        {
		            // Plain grid: gcKey holds the row number, gcDestLocation stays empty until
		            // OnDestinationSAUpdate fills it.
		            dataTable.Columns.Add("gcPartNumber", typeof (string));
		            dataTable.Columns.Add("gcTransferQty", typeof (double));
		            dataTable.Columns.Add("gcAvailableQty", typeof (double));
		            dataTable.Columns.Add("gcDescription", typeof (string));
		            dataTable.Columns.Add("gcKey", typeof (int));
		            dataTable.Columns.Add("gcLocation", typeof (string));
		            dataTable.Columns.Add("gcUOS", typeof (string));
		            dataTable.Columns.Add("gcDestLocation", typeof (string));
		            // One component is reused for every key, each LoadByKey replacing the previous
		            // values.
		            var stockInformation = NewComponent<IStockInformation>();
		            foreach (int stockInformationKey in _stockItems)
		            {
		                stockInformation.StockInformationKey = stockInformationKey;
		                Result loaded = stockInformation.LoadByKey();
		                result += loaded;
		                // Keys that fail or find no data add no row, but their result still joins
		                // the returned result.
		                if (loaded.IsSuccess && !loaded.IsNoDataFound)
		                {
		                    dataTable.Rows.Add(stockInformation.Part.PartNumber, 0, stockInformation.QuantityAvailable,
		                        stockInformation.Part.Description, rowNumber, stockInformation.StockLocation.LocationName,
		                        stockInformation.Part.StockUnitOfMeasure.Code, "");
		                    rowNumber++;
		                }
		            }
		        }
		        if (grid != null)
		        {
		            result += grid.AddData(dataTable);
		        }
		    }
		    return result;
		}

		/// <summary>
		/// Creates one transfer per usable grid row inside the database transaction SaveTransfer;
		/// the single rowTransfer component is cleared and refilled for each row, and
		/// m_Transactions collects what was written for the finish page.
		/// </summary>
		public Result MaterialsManagerSaveTransfer()
		{
			Result result = Result.Success;
			GridState gridState = (GridState)GetControlValueContaining("gTransfer");
			// A failed page validation sets hasError at once, so every row is skipped at the
			// hasError check and the transaction is rolled back.
			bool hasError = !ValidatePageControls();
			result += ValidateChildApplets();
			var transferTransaction = (ITransferTransaction)CompList.GetByID(m_BO_TransferTransaction);
			var rowTransfer = (ITransferTransaction)NewComponent("Welririx.Inventory.TransferTransaction");
			result += rowTransfer.BeginTransaction("SaveTransfer");
			// Reset on each save so the finish page lists only this attempt.
			if (m_Transactions == null)
			{
				m_Transactions = new ArrayList();
			}
			else
			{
				m_Transactions.Clear();
			}
			IStockInformationCollection stockInformationColl = (IStockInformationCollection)NewComponent("Welririx.Inventory.StockInformationCollection");
			DBOperativeCollection dBOperativeCollection = new DBOperativeCollection();
			foreach (DataRow dataRow in gridState.Data.Table.Rows)
			{
				bool canTransfer = true;
				ArrayList transactionInfo = new ArrayList();
				result += rowTransfer.Clear();
				string partNo = dataRow["gcPartNumber"].ToString();
				double transferQty = Converter.CastToDouble(dataRow["gcTransferQty"]);
				var stockLocationName = dataRow["gcLocation"].ToString();
				string destLocationName = "";
				string destStockArea = "";
				// Header values entered on the form are copied to each row before its own source
				// and destination are resolved.
				rowTransfer.DestinationBudgetKey = transferTransaction.DestinationBudgetKey;
				rowTransfer.SourceBudgetKey = transferTransaction.SourceBudgetKey;
				rowTransfer.TransactionDateTime = transferTransaction.TransactionDateTime;
				rowTransfer.ReceivedBy = transferTransaction.ReceivedBy;
				rowTransfer.StockArea = transferTransaction.StockArea;
				rowTransfer.DestinationArea = transferTransaction.DestinationArea;
				rowTransfer.TransferReason = transferTransaction.TransferReason;
				rowTransfer.Comments = transferTransaction.Comments;
				rowTransfer.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;
				rowTransfer.Quantity = transferQty;
				// Rows with zero or negative quantity are dropped before any lookup and leave no
				// trace in m_Transactions.
				if (rowTransfer.Quantity <= 0.0)
				{
					continue;
				}
				if (m_IsFulfillment)
				{
					// Fulfillment: destination area comes from the row, and source and destination
					// stock records are each the part's primary location in their area.
					destStockArea = dataRow["gcDestStockArea"].ToString();
					rowTransfer.DestinationArea.StockArea = destStockArea;
					result += rowTransfer.DestinationArea.Load();
					// A destination area key below 2 marks the row as not transferable; such rows,
					// like those lacking a stock record, are skipped without setting hasError.
					if (rowTransfer.DestinationArea.StockAreaKey < 2)
					{
						canTransfer = false;
					}
					dBOperativeCollection.Clear();
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, m_StockAreaID));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, partNo));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
					result += stockInformationColl.Load(dBOperativeCollection);
					// result is cumulative, so any earlier failure in this save also sends this
					// row to the not-transferable branch.
					if (result.IsSuccess && ((ICollection)stockInformationColl).Count > 0)
					{
						rowTransfer.StockInformation.StockInformationKey = Converter.CastToInt(stockInformationColl[0].GetProperty("StockInformationKey"));
						result += rowTransfer.StockInformation.Load();
					}
					else
					{
						canTransfer = false;
					}
					dBOperativeCollection.Clear();
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, destStockArea));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, partNo));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
					// Cleared before reloading so the destination search does not mix with the
					// source search results.
					result += stockInformationColl.Clear();
					result += stockInformationColl.Load(dBOperativeCollection);
					if (result.IsSuccess && ((ICollection)stockInformationColl).Count > 0)
					{
						rowTransfer.DestinationStockedPart.StockInformationKey = Converter.CastToInt(stockInformationColl[0].GetProperty("StockInformationKey"));
						result += rowTransfer.DestinationStockedPart.Load();
					}
					else
					{
						canTransfer = false;
					}
					// Ties the transfer to the requisition line item whose key InitialLoad put in
					// gcKey.
					rowTransfer.RequisitionLineItem.LineItemSingleKey = Converter.CastToInt(dataRow["gcKey"]);
				}
				else
				{
					// Plain mode: both areas are resolved from the header, then the destination
					// stock record from the row's destination location and part, then the source
					// stock record from its source location.
					destLocationName = dataRow["gcDestLocation"].ToString();
					rowTransfer.StockArea.IsDeleted = 0;
					result += rowTransfer.StockArea.LoadByID();
					rowTransfer.StockInformation.StockArea = rowTransfer.StockArea;
					rowTransfer.StockInformation.IsDeleted = 0;
					rowTransfer.DestinationArea.IsDeleted = 0;
					result += rowTransfer.DestinationArea.LoadByID();
					rowTransfer.DestinationStockedPart.StockArea = rowTransfer.DestinationArea;
					rowTransfer.DestinationStockedPart.IsDeleted = 0;
					rowTransfer.DestinationStockedPart.StockLocation.StockArea = rowTransfer.DestinationArea;
					rowTransfer.DestinationStockedPart.StockLocation.IsDeleted = 0;
					rowTransfer.DestinationStockedPart.StockLocation.LocationName = destLocationName;
					result += rowTransfer.DestinationStockedPart.StockLocation.LoadByID();
					rowTransfer.DestinationStockedPart.Part.PartNumber = partNo;
					rowTransfer.DestinationStockedPart.Part.IsDeleted = 0;
					result += rowTransfer.DestinationStockedPart.Part.LoadByID();
					result += rowTransfer.DestinationStockedPart.Load();
					// The message naming the part is shown only for the first such row; setting
					// hasError stops all later rows and forces a rollback.
					if (!hasError && rowTransfer.DestinationStockedPart.StockInformationKey < 2)
					{
						string stringID = "LocationRequired";
						LoadLocalString(ref stringID, stringID, partNo);
						result += OpenMessageBox(stringID);
						hasError = true;
					}
					rowTransfer.StockInformation.StockLocation.IsDeleted = 0;
					rowTransfer.StockInformation.StockLocation.StockArea = rowTransfer.StockArea;
					rowTransfer.StockInformation.StockLocation.LocationName = stockLocationName;
					result += rowTransfer.StockInformation.StockLocation.LoadByID();
					rowTransfer.StockInformation.Part.PartNumber = partNo;
					rowTransfer.StockInformation.Part.IsDeleted = 0;
					result += rowTransfer.StockInformation.Part.LoadByID();
					result += rowTransfer.StockInformation.Load();
				}
				// Once any row has failed, every later row is skipped.
				if (hasError)
				{
					continue;
				}
				if (canTransfer)
				{
					try
				    {
				        // When source and destination are the same stock record the row is passed
				        // over without error.
				        if (rowTransfer.DestinationStockedPart.StockInformationKey !=
				            rowTransfer.StockInformation.StockInformationKey)
				        {
				            // Tracked numbers collected by the popups are attached by part number
				            // before the transfer is added.
				            if (m_htTrackedParts != null && m_htTrackedParts.ContainsKey(partNo))
				            {
				                object[,] properties = (object[,]) m_htTrackedParts[partNo];
				                rowTransfer.TrackedParts = properties;
				            }
				            rowTransfer.ProcessCollectionsRecursively = true;
				            var quantityAvailable = 0d;
				            result += rowTransfer.AddTransfer(ref quantityAvailable);
				            if (result.IsSuccess)
				            {
				                // Order must stay number, part, quantity, since the finish page
				                // reads indexes 0, 1 and 2.
				                transactionInfo.Add(rowTransfer.TransactionNumber);
				                transactionInfo.Add(rowTransfer.DestinationStockedPart.Part.PartNumber);
				                transactionInfo.Add(rowTransfer.Quantity);
				                m_Transactions.Add(transactionInfo);
				            }
				            else
				            {
				                hasError = true;
				            }
				        }
				    }
                    catch (Exception ex)
				    {
				        // An exception is shown to the user and treated like a failed row, leading
				        // to rollback.
				        OpenErrorBox(ex);
				        hasError = true;
				    }
				}
			}
			// Commit and the switch to the finish page happen only if every merged result
			// succeeded and no row set hasError.
			if (result.IsSuccess && !hasError)
			{
				result += rowTransfer.CommitTransaction("SaveTransfer");
				result += SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");
			}
			else
			{
				result += rowTransfer.RollBackTransaction("SaveTransfer");
			    // For these two result codes the failure is replaced by the result of a localized
			    // message from the TransactionsApplet resources.
			    if (result.Code == 1254996L)
			    {
			        var resID = "QuantitiesNotMatch";
			        resID = LoadLocalString(resID, typeof (TransactionsApplet));
			        result = OpenMessageBox(resID);
			    }
			    if (result.Code == 1254994L)
			    {
			        var resID = "TrackedPartsRequired";
			        resID = LoadLocalString(resID, typeof(TransactionsApplet));
			        result = OpenMessageBox(resID);
			    }
			}
			return result;
		}

		/// <summary>
		/// Validates the first updated grid row and accepts the edit only if every check passes;
		/// failed checks set validation messages and leave the edit unaccepted.
		/// </summary>
		public Result OnRowEdit()
		{
			Result result = Result.Success;
			GridState gridState = (GridState)GetControlValueContaining("gTransfer");
			bool isValid = true;
			if (gridState.UpdatedRows.Count > 0)
			{
				double transferQty = Converter.CastToDouble(gridState.UpdatedRows[0].Cells["gcTransferQty"].Value);
				string partNo = gridState.UpdatedRows[0].Cells["gcPartNumber"].Value.ToString();
				var stockInformation = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
				if (m_IsFulfillment)
				{
					var lineItemSingle = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");
					lineItemSingle.LineItemSingleKey = Converter.CastToInt(gridState.UpdatedRows[0].Cells["gcKey"].Value);
					result += lineItemSingle.Load();
					// Example: a line for 10 with 4 already issued leaves 6; entering 8 shows
					// TooMuchTransfer and resets the editor cell to 6.
					double remainingQty = lineItemSingle.Quantity - lineItemSingle.QuantityIssued;
					if (transferQty > remainingQty)
					{
						string resourceID = "TooMuchTransfer";
						result += LoadLocalString(ref resourceID, resourceID);
						result += SetValidationMessage("gTransfer!gcTransferQty", resourceID);
						result += gridState.SetCellValue("_EDITOR_RECORD_", gridState.Columns["gcTransferQty"], remainingQty);
						isValid = false;
					}
					// Source availability comes from the part's primary stock record in the source
					// area.
					var dBOperativeCollection = new DBOperativeCollection();
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, m_StockAreaID));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, partNo));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
					result += stockInformation.Load(dBOperativeCollection);
				}
				else
				{
					// A false answer from isValidStockItem for the destination area, destination
					// location and part flags the destination location cell.
					if (!isValidStockItem(GetControlValueContaining<string>("ebDestinationStockArea"), gridState.UpdatedRows[0].Cells["gcDestLocation"].Value.ToString(), partNo))
					{
						result += SetValidationMessage("gTransfer!gcDestLocation", LoadLocalString("NotStockedAtDestLocation"));
						isValid = false;
					}
					string locationName = gridState.UpdatedRows[0].Cells["gcLocation"].Value.ToString();
					// Plain mode reads the source area from the form control rather than from
					// m_StockAreaID.
					string sourceStockArea = GetControlValueContaining("ebSourceStockArea").ToString();
					stockInformation.StockArea.StockArea = sourceStockArea;
					stockInformation.StockArea.IsDeleted = 0;
					result += stockInformation.StockArea.Load();
					stockInformation.Part.PartNumber = partNo;
					stockInformation.Part.IsDeleted = 0;
					result += stockInformation.Part.Load();
					stockInformation.StockLocation.StockArea = stockInformation.StockArea;
					stockInformation.StockLocation.LocationName = locationName;
					result += stockInformation.StockLocation.Load();
					stockInformation.IsDeleted = 0;
					result += stockInformation.LoadByID();
				}
				// Applies in both modes: with 5 available, 7 fails and 5 passes.
				if (stockInformation.QuantityAvailable < transferQty)
				{
					result += SetValidationMessage("gTransfer!gcTransferQty", LoadLocalString("TransferMoreThanAvailable"));
					isValid = false;
				}
			}
			if (isValid)
			{
				// Accepting, resynchronising and refreshing in this order pushes the edit into the
				// grid's data.
				result += gridState.AcceptEdits();
				result += gridState.SynchronizeDataView("");
				result += gridState.Refresh(true);
			}
			return result;
		}

		/// <summary>
		/// Opens the transaction viewer for the number shown in the clicked control, which is the
		/// label InitialLoad created.
		/// </summary>
		public Result OpenTransferInfoviewer(object oNum)
		{
			Result result = Result.Success;
			string transactionNumber = GetControlValueContaining(base.VContext.SourceID).ToString();
			if (transactionNumber != null)
			{
				result += CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, transactionNumber);
			}
			return result;
		}

		/// <summary>
		/// Opens the stock area picker seeded with the clicked control's value; the choice arrives
		/// in OnStockAreaPopupClosed.
		/// </summary>
		public Result OnStockAreaPopup()
		{
			Result result = Result.Success;
			string controlVal = GetControlValueContaining(base.VContext.SourceID).ToString();
			result += CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", OnStockAreaPopupClosed, true, controlVal);
			return result;
		}

		public Result OnStockAreaPopupClosed(params object[] parameters)
		{
			Result result = Result.Success;
			// Only a string first parameter is applied, after which every row's destination
			// location is refreshed for the new area.
			if (parameters != null && parameters.Length > 0 && parameters[0] is string stockArea)
			{
				result += SetControlValue(base.VContext.SourceID, stockArea);
				OnDestinationSAUpdate();
			}
			return result;
		}

		/// <summary>
		/// Fills each grid row's destination location with the part's primary location in the
		/// chosen destination area, or an empty string when none is found.
		/// </summary>
		public Result OnDestinationSAUpdate()
		{
			Result result = Result.Success;
			var stockInformation = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
			var dBOperativeCollection = new DBOperativeCollection();
			var gridState = (GridState)GetControlValueContaining("gTransfer");
			object destStockAreaValue = GetControlValueContaining("ebDestinationStockArea");
			if (destStockAreaValue != null)
			{
				string destStockArea = destStockAreaValue.ToString();
				foreach (DataRow dataRow in gridState.Data.Table.Rows)
				{
					dBOperativeCollection.Clear();
					string id = "StockInformation.StockArea.StockArea";
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal, destStockArea));
					id = "StockInformation.Part.PartNumber";
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal, dataRow["gcPartNumber"].ToString()));
					id = "StockInformation.IsDeleted";
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal, 0));
					id = "StockInformation.PrimaryLocation";
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal, "Y"));
					// Assigned rather than added, so each row's lookup replaces the last and only
					// the final row's outcome joins the refresh result.
					result = stockInformation.Load(dBOperativeCollection);
					string locationName = "";
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						locationName = stockInformation.StockLocation.LocationName;
					}
					dataRow["gcDestLocation"] = locationName;
				}
				result += gridState.Refresh(true);
			}
			return result;
		}

		/// <summary>
		/// Rebuilds LotStockParts from the grid each time, then either saves directly or starts the
		/// popup chain; rowTransfer here only resolves stock records and is never saved.
		/// </summary>
		public Result MaterialsManagerPreSaveTransfer()
		{
			Result result = Result.Success;
			var transferTransaction = (ITransferTransaction)CompList.GetByID(m_BO_TransferTransaction);
			var rowTransfer = (ITransferTransaction)NewComponent("Welririx.Inventory.TransferTransaction");
			var stockInformationColl = (IStockInformationCollection)NewComponent("Welririx.Inventory.StockInformationCollection");
			var dBOperativeCollection = new DBOperativeCollection();
			var gridState = (GridState)GetControlValueContaining("gTransfer");
			LotStockParts = new Dictionary<int, LotSerializeStatus>();
			if (gridState != null)
			{
				foreach (DataRow dataRow in gridState.Data.Table.Rows)
				{
					string partNo = dataRow["gcPartNumber"].ToString();
					rowTransfer.Clear();
					rowTransfer.StockArea.StockArea = transferTransaction.StockArea.StockArea;
					rowTransfer.StockArea.IsDeleted = 0;
					result += rowTransfer.StockArea.LoadByID();
					if (m_IsFulfillment)
					{
						dBOperativeCollection.Clear();
						dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, m_StockAreaID));
						dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, partNo));
						dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));
						dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
						result += stockInformationColl.Load(dBOperativeCollection);
						if (result.IsSuccess && ((ICollection)stockInformationColl).Count > 0)
						{
							rowTransfer.StockInformation.StockInformationKey = Converter.CastToInt(stockInformationColl[0].GetProperty("StockInformationKey"));
							result += rowTransfer.StockInformation.Load();
						}
					}
					else
					{
						// Plain mode resolves the source stock record from the row's source
						// location and part, as the save does.
						string locationName = dataRow["gcLocation"].ToString();
						rowTransfer.StockInformation.StockArea = rowTransfer.StockArea;
						rowTransfer.StockInformation.StockArea.IsDeleted = 0;
						result += rowTransfer.StockInformation.StockArea.LoadByID();
						rowTransfer.StockInformation.StockLocation.IsDeleted = 0;
						rowTransfer.StockInformation.StockLocation.StockArea = rowTransfer.StockArea;
						rowTransfer.StockInformation.StockLocation.LocationName = locationName;
						result += rowTransfer.StockInformation.StockLocation.LoadByID();
						rowTransfer.StockInformation.Part.IsDeleted = 0;
						rowTransfer.StockInformation.Part.PartNumber = partNo;
						result += rowTransfer.StockInformation.Part.LoadByID();
						rowTransfer.StockInformation.IsDeleted = 0;
						result += rowTransfer.StockInformation.LoadByID();
					}
					bool isSerialized = rowTransfer.StockInformation.Part.IsSerialized;
					bool isTrackedByLotNumber = rowTransfer.StockInformation.Part.IsTrackedByLotNumber;
					int stockInformationKey = rowTransfer.StockInformation.StockInformationKey;
					// Parts that are neither serialized nor lot-tracked are not queued;
					// Dictionary.Add throws if two rows resolve to the same stock information key.
					if (isSerialized || isTrackedByLotNumber)
					{
						if (isSerialized && !isTrackedByLotNumber)
						{
							LotStockParts.Add(stockInformationKey, LotSerializeStatus.SerializedOnly);
						}
						else if (!isSerialized && isTrackedByLotNumber)
						{
							LotStockParts.Add(stockInformationKey, LotSerializeStatus.LotTrackedOnly);
						}
						else if (isSerialized)
						{
							if (isTrackedByLotNumber)
							{
								LotStockParts.Add(stockInformationKey, LotSerializeStatus.SerializedLotTracked);
							}
						}
					}
				}
				// With nothing to track the save runs at once; otherwise the first popup opens and
				// the save waits until the queue empties.
				if (LotStockParts.Count == 0)
				{
					result += MaterialsManagerSaveTransfer();
				}
				else
				{
					result += OpenLotStockPartPopup(LotStockParts);
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the first queued entry, removes it from the queue passed in, which is the
		/// LotStockParts field at both call sites, and opens the matching popup with
		/// MaterialsManagerReturnFromPreSaveTransfer as callback.
		/// </summary>
		private Result OpenLotStockPartPopup(Dictionary<int, LotSerializeStatus> LotStockParts)
		{
			Result result = Result.Success;
			LotSerializeStatus lotSerializeStatus = default(LotSerializeStatus);
			int stockInformationKey = 0;
			foreach (KeyValuePair<int, LotSerializeStatus> current in LotStockParts)
			{
				stockInformationKey = current.Key;
				lotSerializeStatus = current.Value;
				break;
			}
			LotStockParts.Remove(stockInformationKey);
			switch (lotSerializeStatus)
			{
			case LotSerializeStatus.SerializedOnly:
				result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", MaterialsManagerReturnFromPreSaveTransfer, stockInformationKey);
				break;
			case LotSerializeStatus.LotTrackedOnly:
				result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", MaterialsManagerReturnFromPreSaveTransfer, stockInformationKey);
				break;
			case LotSerializeStatus.SerializedLotTracked:
				result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", MaterialsManagerReturnFromPreSaveTransfer, stockInformationKey);
				break;
			}
			return result;
		}

		/// <summary>
		/// Popup callback: info[0] is expected to be the popup's GridState and info[1] the part
		/// number. Selected rows are turned into tracked data by GetTrackedInfo using the part's
		/// flags and stored under the part; whether or not anything was selected, the queue then
		/// advances to the next popup or to the save.
		/// </summary>
		public Result MaterialsManagerReturnFromPreSaveTransfer(params object[] info)
		{
			Result result = Result.Success;
			if (info != null && info.Length > 0 && info[0] is GridState)
			{
				var gridState = (GridState)info[0];
				string partNo = (string)info[1];
				if (gridState != null && gridState.SelectedRows.Count > 0)
				{
					var partCatalog = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
					partCatalog.PartNumber = partNo;
					partCatalog.IsDeleted = 0;
					result = partCatalog.LoadByID();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						bool isSerialized = partCatalog.IsSerialized;
						bool isTrackedByLotNumber = partCatalog.IsTrackedByLotNumber;
						object[,] trackedInfo = null;
						trackedInfo = GetTrackedInfo(gridState, isSerialized, isTrackedByLotNumber);
						if (m_htTrackedParts == null)
						{
							m_htTrackedParts = new Hashtable();
							m_htTrackedParts[partNo] = trackedInfo;
						}
						else
						{
							m_htTrackedParts[partNo] = trackedInfo;
						}
					}
				}
			}
            if (LotStockParts.Count == 0)
            {
                result += MaterialsManagerSaveTransfer();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }
			return result;
		}

		/// <summary>
		/// Counts grid rows whose part is serialized or lot-tracked; because result is cumulative,
		/// after one failed load no later row is counted.
		/// </summary>
		private Result PopupCount(GridState gs, string sPartColName, out int iPopupCount)
		{
			Result result = Result.Success;
			iPopupCount = 0;
			foreach (DataRow dataRow in gs.Data.Table.Rows)
			{
				string partNo = dataRow[sPartColName].ToString();
				var partCatalog = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
				partCatalog.IsDeleted = 0;
				partCatalog.PartNumber = partNo;
				result += partCatalog.LoadByID();
				if (result.IsSuccess && !result.IsNoDataFound && (partCatalog.IsSerialized || partCatalog.IsTrackedByLotNumber))
				{
					iPopupCount++;
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps one part's tracked data in a single-entry Hashtable for GetSerialAndLotNumbers;
		/// numTop grows by 20 only when something is printed, which pushes the caller's next entry
		/// down.
		/// </summary>
		private void DisplayTrackedParts(string sPartNo, ref int numTop)
		{
			string sSerialNumbers = string.Empty;
			string sLotNumbers = string.Empty;
			object[,] trackedParts = (object[,])m_htTrackedParts[sPartNo];
			var hashtable = new Hashtable();
			hashtable.Add(sPartNo, trackedParts);
			GetSerialAndLotNumbers(hashtable, out sSerialNumbers, out sLotNumbers);
			if (sSerialNumbers != string.Empty || sLotNumbers != string.Empty)
			{
				numTop += 20;
				SetupTrackedPartTemplate(sSerialNumbers, sLotNumbers, numTop);
			}
		}

		/// <summary>
		/// Serial numbers are drawn at iTop and lot numbers 24 pixels lower when both exist, so
		/// iTop 55 puts serials at 55 and lots at 79; each line is a "{0} {1}" template filled by a
		/// caption label and a value label.
		/// </summary>
		private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop)
		{
			var groupBox = (GroupBox)FindControl("gbList");
			if (groupBox != null)
			{
				int top = iTop;
				if (sSerialNumbers != string.Empty)
				{
					var serialTemplate = new TextTemplate();
					serialTemplate.Width = Unit.Pixel(520);
					serialTemplate.Height = Unit.Pixel(28);
					serialTemplate.Style.Add("POSITION", "absolute");
					serialTemplate.Style.Add("TOP", top + "px");
					serialTemplate.Style.Add("LEFT", "20px");
					serialTemplate.Template = "{0} {1}";
					groupBox.Controls.Add(serialTemplate);
					var lblSerialText = new Label();
					lblSerialText.FormatType = EditBox.TextFormats.Formatted;
					lblSerialText.Text = "Serial #: ";
					lblSerialText.CssClass = "InventoryStyleClass";
					serialTemplate.Labels.Add(lblSerialText);
					var lblSerial = new Label();
					lblSerial.FormatType = EditBox.TextFormats.Formatted;
					lblSerial.Text = sSerialNumbers;
					serialTemplate.Labels.Add(lblSerial);
					top += 24;
				}
				if (sLotNumbers != string.Empty)
				{
					var lotTemplate = new TextTemplate();
					lotTemplate.Width = Unit.Pixel(520);
					lotTemplate.Height = Unit.Pixel(28);
					lotTemplate.Style.Add("POSITION", "absolute");
					lotTemplate.Style.Add("TOP", top + "px");
					lotTemplate.Style.Add("LEFT", "20px");
					lotTemplate.Template = "{0} {1}";
					groupBox.Controls.Add(lotTemplate);
					var lblLotText = new Label();
					lblLotText.FormatType = EditBox.TextFormats.Formatted;
					lblLotText.Text = "Lot #: ";
					lblLotText.CssClass = "InventoryStyleClass";
					lotTemplate.Labels.Add(lblLotText);
					var lblLot = new Label();
					lblLot.FormatType = EditBox.TextFormats.Formatted;
					lblLot.Text = sLotNumbers;
					lotTemplate.Labels.Add(lblLot);
				}
			}
		}

		/// <summary>
		/// Closes back to the parent view and asks the infoviewer applet there to run
		/// SearchOnReturnFromAction.
		/// </summary>
		public override Result DefaultCloseRule()
		{
			Result result = CloseModalView(m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction", null);
			return result;
		}

        /// <summary>
        /// Opens the location picker for the destination area with the clicked cell's part number
        /// and the part number of the row under edit, found by matching gcKey to EditorKey; First
        /// throws if no row matches.
        /// </summary>
        public Result OnLocationPopup()
		{
			Result result = Result.Success;
			string selectedStockArea = GetControlValContaining<string>("ebDestinationStockArea");
			string selectedPartNumber = GetControlValueContaining<string>(VContext.SourceID);
			var gridState = (GridState)GetControlValue("gTransfer");
			int editorKey = Converter.CastToInt(gridState.EditorKey);
			string changeParent = gridState.Data.Table.AsEnumerable().Where(p => p.Field<int>("gcKey") == editorKey).Select(p => p.Field<string>("gcPartNumber")).First();
			result = CallChildApplet("Welririx.Inventory.Transactions.ShowAreaPartLocationApplet", OnSelectLocation, new object[]
			{
				selectedStockArea,
				selectedPartNumber,
                changeParent.ToString(),
				"Stock Location Popup",
				true
			});
			return result;
		}

		/// <summary>
		/// Writes the location name of the first selected picker row into the control that opened
		/// the popup; an empty selection changes nothing.
		/// </summary>
		public Result OnSelectLocation(params object[] parameters)
		{
			Result result = Result.Success;
			if (parameters != null && parameters.Length > 0 && parameters[0] is GridState)
			{
				var gridState = (GridState)parameters[0];
				if (gridState.SelectedRows.Count > 0)
				{
					string locationName = gridState.SelectedRows[0].Cells["StockInformation.StockLocation.LocationName"].Value.ToString();
					result = SetControlValueContaining(base.VContext.SourceID, locationName);
				}
			}
			return result;
		}
	}
}
