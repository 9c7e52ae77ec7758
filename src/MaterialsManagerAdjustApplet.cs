using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    /// This applet is used to perform adjustment type transactions
    /// 1.2.6 - 2004 11 02
    /// </summary>
    public class MaterialsManagerAdjustApplet : TransactionsApplet
    {
        // !!! NOTE: If members are added/removed then 
        // make sure you update SaveStateSettings method !!!

        // Business Objects
        private const string m_BO_AdjustmentTransaction = "StockAdjustmentTransaction";

        // Result codes returned by the adjustment transaction
        private const long TransactionFieldRequired = 67997L;
        /// <summary>
        /// These codes are compared with result.Code after a rollback to choose a specific message.
        /// </summary>
        private const long TransactionQuantitiesDoNotMatch = 1254996L;
        private const long TransactionTrackedPartsRequired = 1254994L;
        private const long TransactionAdjustmentZero = 1254990L;
        private const long TransactionUnitCostGreaterThanZero = 1254995L;

        //stores the a reference to the selected rows 
        protected Welririx.UI.Web.Controls.GridState.GridRowCollection m_SelectedRows = null;
        //stores the the stock area of the selected rows 
        protected string m_StockAreaID;
        //stores the unit cost type 
        protected string m_UnitCostType = "None";

        // keep the transactions that were processed 
        private ArrayList m_Transactions;

        //Track Serials and lots for negative adjustements 
        private Hashtable m_htTrackedParts;

        /// <summary>
        /// ParentId is used to return back to Itemsinfoviewer
        /// </summary>
        protected string m_ParentId = null;

        /// <summary>
        /// A dictionary of LotStockParts for popups.
        /// </summary>
        private Dictionary<int, PartInfo> LotStockParts = new Dictionary<int, PartInfo>();

        /// <summary>
        /// stores a list of StockItems from the main page
        /// </summary>
        protected List<int> _stockItems = null;

        #region Overrides


        /// <summary>
        /// Overrides PageUrl which sets the URL for the secified
        /// applet location
        /// 1.2.6 - 2004 11 02
        /// </summary>
        protected override string PageUrl
        {
            get { return PagePath + "/MaterialsManager/Adjust.aspx"; }
        }

        /// <summary>
        /// Set the default settings for the applet
        /// 1.2.6 - 2004 11 01
        /// </summary>
        /// <returns>success code</returns>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            result += base.SetDefaultValues();

			//Business objects
			CompList.Add("Welririx.Inventory.StockAdjustmentTransaction", m_BO_AdjustmentTransaction);

            return result;
        }

        /// <summary>
        /// Saves the applet state to the server
        /// 1.2.6 - 2004 10 29
        /// </summary>
        protected override void SaveStateSettings()
        {
            // variables
            SaveStateValue("mSelectedRows", m_SelectedRows);
            // The keys here must match RetrieveStateSettings and CleanUpStateSettings. The popup
            // chain started in MaterialsManagerPreSaveAdjust relies on LotStockParts and the
            // tracked parts table surviving between postbacks.
            SaveStateValue("mStockAreaID", m_StockAreaID);
            SaveStateValue("mUnitCostType", m_UnitCostType);
            SaveStateValue("mTransactions", m_Transactions);
            SaveStateValue("SV_TrackedParts", m_htTrackedParts);
            SaveStateValue("mParentId", m_ParentId);
            SaveStateValue("stockItems", _stockItems);
            SaveStateValue("LotStockParts", LotStockParts);

            base.SaveStateSettings();
        }

        /// <summary>
        /// Retrieves applet state settings from the server
        /// 1.2.6 - 2004 10 29
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            // variables
            m_SelectedRows = (Welririx.UI.Web.Controls.GridState.GridRowCollection)GetStateValue("mSelectedRows");
            m_StockAreaID = (string)GetStateValue("mStockAreaID");
            m_UnitCostType = (string)GetStateValue("mUnitCostType");
            m_Transactions = (ArrayList)GetStateValue("mTransactions");
            m_htTrackedParts = (Hashtable)GetStateValue("SV_TrackedParts");
            m_ParentId = (string)GetStateValue("mParentId");
            _stockItems = (List<int>)GetStateValue("stockItems");
            LotStockParts = GetStateValue<Dictionary<int, PartInfo>>("LotStockParts");

            return base.RetrieveStateSettings();
        }

        /// <summary>
        /// Overrides cleanup state
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue("mStockAreaID");
            ClearStateValue("mSelectedRows");
            ClearStateValue("mUnitCostType");
            ClearStateValue("mTransactions");
            ClearStateValue("SV_TrackedParts");
            ClearStateValue("mParentId");
            ClearStateValue("stockItems");
            ClearStateValue("LotStockParts");
        }

        #endregion Overrides

        /// <summary>
        /// Initializes the Applet view
        /// </summary>
        /// <param name="stockItems">a list of stockItems</param>
        /// <param name="stockAreaName">A Stock Area Name</param>
        /// <param name="ParentId">Modal Parent</param>
        /// <returns>Success code</returns>
        public Result InitView(List<int> stockItems, string stockAreaName, string ParentId)
        {
            Result result = Result.Success;

            // Here the stock information keys come directly from the caller; the grid-row overload
            // derives them instead.
            m_ParentId = ParentId;
            m_StockAreaID = stockAreaName;
            _stockItems = stockItems;
            result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
            return result;
        }
        
        
        /// <summary>
        /// Initializes the Applet view
        /// </summary>
        /// <param name="selectedRows">Grid Rows</param>
        /// <param name="sStockAreaID">Stock Area</param>
        /// <param name="ParentId">Modal Parent</param>
        /// <returns>Success code</returns>
        public Result InitView (Welririx.UI.Web.Controls.GridState.GridRowCollection selectedRows, string sStockAreaID, string ParentId)
		{
            m_ParentId = ParentId;
            return InitView(selectedRows, sStockAreaID);
		}

        /// <summary>
        /// Initializes the Applet view
        /// </summary>
        /// <param name="selectedRows">Grid Rows</param>
        /// <param name="StockAreaID">Stock Area</param>
        /// <returns>Success code</returns>
        public Result InitView(Welririx.UI.Web.Controls.GridState.GridRowCollection selectedRows, string StockAreaID)
        {
            // variables
            Result result = Result.Success;

            result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));

            m_SelectedRows = selectedRows;
            m_StockAreaID = StockAreaID;
            // The stock information keys are read from the gcKey column of the caller's grid.
            _stockItems = selectedRows.ConvertAll(row => Converter.CastToInt(row.Cells["gcKey"].Value));

            return result;
        }

        /// <summary>
        /// Do initial loading of Activities applet
        /// 1.2.6 - 2004 10 13
        /// </summary>
        /// <returns>Success code</returns>
        protected override Result InitialLoad()
        {
            // variables
            Result result = Result.Success;

            // Do base loading first.
            result += base.InitialLoad();

            // If we are in the FinishTransaction page...
            if (Page.ViewPage.Contains("FinishTransaction"))
            {
                // Get the GroupBox.
                GroupBox gbList = (GroupBox)FindControl("gbList");

                // Lists the transactions saved by MaterialsManagerSaveAdjustment. Each entry holds
                // the transaction number, part number and quantity, in that order.
                Label lblCount = (Label)FindControl("lblCount");
                lblCount.Text = m_Transactions.Count.ToString();

                if (m_Transactions != null && gbList != null)
                {
                    // Entries start 35px down and step 45px. DisplayTrackedParts pushes the
                    // position a further 20px when it adds serial or lot lines.
                    int iVertPos = 35;
                    string sResult = "";
                    for (int i = 0; i < m_Transactions.Count; i++)
                    {
                        ArrayList aTrans = (ArrayList)m_Transactions[i];

                        // Create a new TextTemplate
                        TextTemplate ttAdj = new TextTemplate();
                        // The ID is built from the vertical position, which keeps each generated
                        // control unique.
                        ttAdj.ID = "tt" + iVertPos.ToString();

                        // NOTE: Make sure there is an entry in Localizes for this string.
                        result += LoadLocalString(ref sResult, m_ADJ_TRANSACTION, new string[] { "{0}", aTrans[1].ToString(), aTrans[2].ToString() });
                        ttAdj.Template = sResult;

						ttAdj.Style.Add("POSITION", "absolute");
						ttAdj.Style.Add("LEFT", "20px");
                        ttAdj.AllowInternalLineBreak = false;

                        string sPosition = iVertPos.ToString() + "px";
                        ttAdj.Style.Add("TOP", sPosition);
                        ttAdj.Width = 600;

                        Welririx.UI.Web.Controls.Label lblAdjNum = new Welririx.UI.Web.Controls.Label();
                        lblAdjNum.ID = "lbl" + iVertPos.ToString();
                        lblAdjNum.Text = aTrans[0].ToString();

                        // Clicking the number runs OpenAdjustmentTransaction, which reads this
                        // label's value.
                        lblAdjNum.InfoViewer = "OpenAdjustmentTransaction";
                        ttAdj.Labels.Add(lblAdjNum);

                        gbList.Controls.Add(ttAdj);

                        if (m_htTrackedParts != null)
                        {
                            DisplayTrackedParts(aTrans[1].ToString(), ref iVertPos);
                        }

                        iVertPos += 45;
                    }
                }
            }

            else
            {

                // This is the page-bound header object; at save time its fields are copied onto
                // each row's transaction.
                IStockAdjustmentTransaction objAdjust = (IStockAdjustmentTransaction)CompList.GetByID(m_BO_AdjustmentTransaction);

                // this should always be one Id it is just a string
                objAdjust.StockArea.StockArea = m_StockAreaID;

                // set the default date time
                EditBox ebDate = (EditBox)FindControl("ebDate");
                // hrprod00003070
                if (ebDate != null)
                    ebDate.Value = ServerApplication.GetDateNow();

                // Get the Grid
                Grid gAdjust = (Grid)FindControl("gAdjust");

                // gcExistingQty keeps the on-hand quantity as loaded, while gcQtyOnHand holds the
                // editable new count. The adjustment is their difference.
                DataTable tempgrid = new DataTable();
                tempgrid.Columns.Add("gcPartNumber", typeof(String));
                tempgrid.Columns.Add("gcDescription", typeof(String));
                tempgrid.Columns.Add("gcQtyOnHand", typeof(Double));
                tempgrid.Columns.Add("gcAdjustmentQty", typeof(Double));
                tempgrid.Columns.Add("gcUOM", typeof(String));
                tempgrid.Columns.Add("gcKey", typeof(Int32));
                tempgrid.Columns.Add("gcLocation", typeof(String));
                tempgrid.Columns.Add("gcExistingQty", typeof(Double));
                // gcKey is a running row number starting at 1, used to address rows on edit; it is
                // not the stock key.
                int intCounter = 1;
                // One component is reused for every key. Stock records that are not found are
                // skipped without using up a row number.
                IStockInformation stkInfo = NewComponent<IStockInformation>();
                foreach (int selectedKey in _stockItems)
                {
                    stkInfo.StockInformationKey = selectedKey;
                    Result loaded = stkInfo.LoadByKey();
                    result += loaded;
                    if (loaded.IsSuccess && !loaded.IsNoDataFound)
                    {
                        tempgrid.Rows.Add(new object[]
            			{
            				stkInfo.Part.PartNumber,
            				stkInfo.Part.Description,
            				stkInfo.QuantityOnHand,
            				0,
            				stkInfo.Part.StockUnitOfMeasure.Code,
            				intCounter,
                            stkInfo.StockLocation.LocationName,
            				stkInfo.QuantityOnHand
            			});
                        intCounter++;
                    }
                }
                if(gAdjust != null)
                {
                    result += gAdjust.AddData(tempgrid);
                }
            }

            return result;
        }

        /// <summary>
        /// Performs all the Transactions
        /// 1.2.6 - 2004 10 29
        /// </summary>
        /// <returns>Success code</returns>
        public Result MaterialsManagerSaveAdjustment()
        {
            // variables
            Result result = Result.Success;

            // get the grid values
            Welririx.UI.Web.Controls.GridState gValues = (Welririx.UI.Web.Controls.GridState)GetControlValueContaining("gAdjust");

            // unit cost type
            m_UnitCostType = GetControlValueContaining("ddbUnitCost").ToString();

            // validate the page
            bool bError = !ValidatePageControls();

            // validate child applets
            result += ValidateChildApplets();

            // used to hold all the rows
            string sPartNumber;
            double dblAdjQty = 0;
            string sLocation;
            // get the stockadjustment business object
            IStockAdjustmentTransaction stkAdj = (IStockAdjustmentTransaction)CompList.GetByID(m_BO_AdjustmentTransaction);

            // A separate component carries each row, which leaves the header object unchanged. All
            // rows share one database transaction.
            IStockAdjustmentTransaction stock = (IStockAdjustmentTransaction)NewComponent("Welririx.Inventory.StockAdjustmentTransaction");

            // Begin a transaction.
            result += stock.BeginTransaction("SaveAdjustment");

            // track if positive adjustment
            bool bPositiveAdjust = false;

            // initialize transactions
            if (m_Transactions == null)
            {
                // The list is rebuilt on every attempt, so the finish page shows only this save's
                // transactions.
                m_Transactions = new ArrayList();
            }
            else
            {
                m_Transactions.Clear();
            }

            // add the adjustments to the welririx page
            foreach (DataRow gRow in gValues.Data.Table.Rows)
            {
                ArrayList aTrans = new ArrayList();

                // clear the transaction
                result += stock.Clear();

                // get the partnumer
                sPartNumber = gRow["gcPartNumber"].ToString();

                // reset the positive adjustment flag
                bPositiveAdjust = false;

                // get the adjustment quantity (qty on hand - existing qty)
                double dbQtyOnHand = Converter.CastToDouble(gRow["gcQtyOnHand"]);
                double dbExistingQty = Converter.CastToDouble(gRow["gcExistingQty"]);
                // For example, an existing 10 with 7 entered gives -3, a removal, and 12 entered
                // gives +2.
                dblAdjQty = dbQtyOnHand - dbExistingQty;

                // check to make sure that the adjustment is positive, before populating the lot and serial trackings.
                // There will be other flow differences based on this logic.
                if (dblAdjQty > 0) bPositiveAdjust = true;

                sLocation = gRow["gcLocation"].ToString();

                // set the transaction values
                stock.SourceBudgetKey = stkAdj.SourceBudgetKey;
                stock.DestinationBudgetKey = stkAdj.DestinationBudgetKey;
                stock.Reason = stkAdj.Reason;
                stock.TransactionDateTime = stkAdj.TransactionDateTime;
                stock.StockArea = stkAdj.StockArea;

                // HRPROD00002857 - transaction by - current user employee
                stock.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;

                stock.Comments = stkAdj.Comments;
                // AdjustmentQuantity holds the change and Quantity the new on-hand count.
                stock.AdjustmentQuantity = dblAdjQty;
                stock.Quantity = dbQtyOnHand;

                // setup a stock area and stock information business objects since the PartKey needs to be
                // set to find the correct part
                stock.StockArea.IsDeleted = 0;
                // Each load feeds the next: the location needs the area, and the stock record
                // needs the area, location and part.
                result += stock.StockArea.LoadByID();

                stock.StockInformation.StockArea = stock.StockArea;
                stock.StockInformation.StockLocation.IsDeleted = 0;
                stock.StockInformation.StockLocation.StockArea = stock.StockArea;
                stock.StockInformation.StockLocation.LocationName = sLocation;
                result += stock.StockInformation.StockLocation.LoadByID();

                stock.StockInformation.Part.PartNumber = sPartNumber;
                stock.StockInformation.Part.IsDeleted = 0;
                result += stock.StockInformation.Part.LoadByID();

                // Locate the StockInformation object.
                stock.StockInformation.IsDeleted = 0;
                result += stock.StockInformation.LoadByID();

                // perform the transaction
                if (!bError && result.IsSuccess && stock.AdjustmentQuantity != 0)
                {
                    // Rows with zero change are skipped. A failed load earlier in the loop leaves
                    // result failed, so later non-zero rows take the error branch.
                    try
                    {
                        // if the table with the part contains serial numbers, then add serial info.
                        if (m_htTrackedParts != null &&
                            m_htTrackedParts.ContainsKey(sPartNumber))
                        {
                            // Serial or lot data gathered by the popups, keyed by part number.
                            Object[,] sValues = (Object[,])m_htTrackedParts[sPartNumber];
                            stock.TrackedParts = sValues;
                            stock.OverrideSerial = true;
                        }

                        //HRPROD00003233 dec 22 2005 - need to set up a
                        //recursive 'save' if there are attachments to 
                        // the adjustment transaction 
                        stock.ProcessCollectionsRecursively = true;

                        // add the adjust record
                        decimal avgUnitCostBeforeTransaction = 0;
                        decimal avgUnitCostAfterTransaction = 0;
                        decimal lastUnitCost = 0;

                        if (result.IsSuccess)
                        {
                            // The first attempt passes false, and the three costs are filled by
                            // reference for use on a retry.
                            result += stock.AddAdjustment(false, ref avgUnitCostBeforeTransaction, ref avgUnitCostAfterTransaction, ref lastUnitCost);

                            // if this is a positive adjustment and the unit cost is 0 
                            // then use the selected unit cost type
                            // unit cost type options are:
                            // none - well none
                            // AVC - average unit cost before the transaction
                            // AAVC - average unit cost after the transaction
                            // ALRC - last received cost of the part in the stock area
                            // LRC - last unit cost
                            if (bPositiveAdjust && result.Code == TransactionFieldRequired)
                            {
                                // Only a positive adjustment that failed for a required field is
                                // retried, using a cost from the chosen type. "None" leaves the
                                // cost as it is.
                                switch (m_UnitCostType)
                                {
                                    case "ALRC":
                                        string strSQL;
                                        decimal decalrc = 0;
                                        DataSet dstResult;

                                        // Takes the latest received cost of this part in the stock
                                        // area. Rows come newest first and only the first is read;
                                        // an empty cost leaves 0.
                                        strSQL = "select LSTRECDCST, LSTRECDDT from Inventory.PRTSTK where PRTKEY="
                                            + stock.StockInformation.Part.PartKey
                                            + " and STKAREAKEY=" + stock.StockArea.StockAreaKey
                                            + " and DELETED=0 order by LSTRECDDT desc";
                                        result = DataServices.ExecSQL(CurrentUser.GetProvider(), strSQL, null, out dstResult);

                                        if (result.IsSuccess && dstResult.Tables[0].Rows.Count > 0)
                                        {
                                            foreach (DataRow drRow in dstResult.Tables[0].Rows)
                                            {
                                                if (!(drRow["LSTRECDCST"].ToString() != ""))
                                                {
                                                    break;
                                                }
                                                decalrc = (decimal)drRow["LSTRECDCST"];
                                                break;
                                            }
                                        }

                                        stock.UnitCost = decalrc;
                                        break;
                                    case "AVC":
                                        stock.UnitCost = avgUnitCostBeforeTransaction;
                                        break;
                                    case "AAVC":
                                        stock.UnitCost = avgUnitCostAfterTransaction;
                                        break;
                                    case "LRC":
                                        stock.UnitCost = lastUnitCost;
                                        break;
                                    default:
                                        break;
                                }

                                // retry the transaction
                                result = stock.AddAdjustment(true);
                            }

                            // store the transaction values
                            aTrans.Add(stock.TransactionNumber);
                            // Entries are transaction number, part number and quantity;
                            // InitialLoad reads them by index.
                            aTrans.Add(stock.StockInformation.Part.PartNumber);
                            aTrans.Add(stock.Quantity);
                            m_Transactions.Add(aTrans);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception ends the loop, and the rollback below undoes the rows
                        // already added.
                        OpenErrorBox(ex);
                        bError = true;
                        break;
                    }
                }
                else
                {
                    // a non-zero adjustment that could not be processed is an error
                    if(stock.AdjustmentQuantity != 0)
                    {
                        // Stops at the first non-zero row that could not be processed, so nothing
                        // is committed.
                        bError = true;
                        break;
                    }
                }

            }

            // If no errors have occured so far, commit the transaction, otherwise, rollback.
            if (result.IsSuccess && !bError)
            {
                // The commit happens once, after every row. The view then moves to the finish
                // page, which lists m_Transactions.
                result += stock.CommitTransaction("SaveAdjustment");
                result += SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");
            }
            else
            {
                // rollback and show stand alone applet

                result += stock.RollBackTransaction("SaveAdjustment");

                // show a message for some of the known failures
                if(result.Code==TransactionQuantitiesDoNotMatch)
                {
                    // Known codes get a specific message; any other code leaves result as it is.
                    string s = "QuantitiesNotMatch";
                    s = LoadLocalString(s,typeof(TransactionsApplet));
                    result = OpenMessageBox(s);
                }
                
                if (result.Code == TransactionTrackedPartsRequired)
                {
                    string s = "TrackedPartsRequired";
                    s = LoadLocalString(s, typeof(TransactionsApplet));
                    result = OpenMessageBox(s);
                }

                if (result.Code == TransactionAdjustmentZero)
                {
                    result=OpenMessageBox(result.Description);
                }

                if (result.Code == TransactionUnitCostGreaterThanZero)
                {
                    result = OpenMessageBox(result.Description);
                }
            }


            return result;
        }

        /// <summary>
        /// Recalculate Adjusted qty value on edit
        /// </summary>
        /// <returns>Success code</returns>
        public Result OnRowEdit()
        {
            Result result = Result.Success;

            // Get the Row Values
            Welririx.UI.Web.Controls.GridState gAdjust = (Welririx.UI.Web.Controls.GridState)GetControlValueContaining("gAdjust");
            // Only the first edited row is recalculated.
            if (gAdjust != null && gAdjust.UpdatedRows.Count > 0)
            {

                double dblQtyOnHand = Converter.CastToDouble(gAdjust.UpdatedRows[0].Cells["gcQtyOnHand"].Value);
                double dblExistQty = Converter.CastToDouble(gAdjust.UpdatedRows[0].Cells["gcExistingQty"].Value);
                double dblAdjustedQty = dblQtyOnHand - dblExistQty;

                result += gAdjust.SetCellValue(gAdjust.UpdatedRows[0].Cells["gcKey"].Value,
                    gAdjust.Columns["gcAdjustmentQty"], dblAdjustedQty);
                result += gAdjust.SynchronizeDataView("");
                result += gAdjust.Refresh(true);
            }
            return result;
        }

        /// <summary>
        /// Continue the save with the rbUnitCost value
        /// </summary>
        /// <returns>Success code</returns>
        public Result ContinueWithUnitCostType()
        {
            // variables
            Result result = Result.Success;

            // get the unit cost type, into the page's dropdown that the save reads it from
            m_UnitCostType = GetControlValueContaining("rbUnitCost").ToString();
            result += SetControlValueContaining("ddbUnitCost", m_UnitCostType);

            // continue
            result += CloseModalView(false);

            // The save reads ddbUnitCost, so that value must be set before this call; the modal
            // closes first.
            result += MaterialsManagerSaveAdjustment();

            return result;
        }

        /// <summary>
        /// Used to call the Adjustment TransactionInfoViewer for specified txn#
        /// HRPROD00002556
        /// </summary>
        /// <param name="oNum">transnumber</param>
        /// <returns>success code</returns>
        public Result OpenAdjustmentTransaction(object oNum)
		{
			// variables
			Result result = Result.Success;
            // The number comes from the clicked label's value; oNum is not read.
            string sTransNum = GetControlValueContaining(VContext.SourceID).ToString();

			if (sTransNum != null)
			{
				result += CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, sTransNum);
			}

			return result;
		}

        /// <summary>
        /// Add tracked parts
        /// </summary>
        /// <returns>Success code</returns>
        public Result MaterialsManagerPreSaveAdjust()
        {
            // variables
            Result result = Result.Success;
            IStockAdjustmentTransaction stkAdj = (IStockAdjustmentTransaction)CompList.GetByID(m_BO_AdjustmentTransaction);

            IStockAdjustmentTransaction stock = (IStockAdjustmentTransaction)NewComponent("Welririx.Inventory.StockAdjustmentTransaction");

            Welririx.UI.Web.Controls.GridState gAdjust = (Welririx.UI.Web.Controls.GridState)GetControlValueContaining("gAdjust");
            
            // dictionary to hold <PartInfo> objects.  This will determine what data the lots and serial parts applets hold.
            LotStockParts = new Dictionary<int, PartInfo>(); 
            // LotStockParts is rebuilt on each pre-save, so parts from an earlier attempt are not
            // revisited.
            bool bSerializedPart = false;
            bool bLottedParts = false;
            int iKey = 1;
            int iPartKey = 1;

            if (gAdjust != null)
            {
                //HRPROD00002406 - issue with multiple adjustment in chooser
                foreach (DataRow gRow in gAdjust.Data.Table.Rows)
                {
                    // The component is cleared for each row but reused.
                    stock.Clear();
                    double dblQtyOnHand = Converter.CastToDouble(gRow["gcQtyOnHand"]);
                    double dblExistQty = Converter.CastToDouble(gRow["gcExistingQty"]);
                    double dblAdjQty = dblQtyOnHand - dblExistQty;

                    string sPartNumber = gRow["gcPartNumber"].ToString();
                    string sLocation = gRow["gcLocation"].ToString();

                    // setup a stock area and stock information business objects since the PartKey needs to be
                    // set to find the correct part
                    stock.StockArea.StockArea = stkAdj.StockArea.StockArea;
                    stock.StockArea.IsDeleted = 0;
                    result += stock.StockArea.LoadByID();

                    stock.StockInformation.StockArea = stock.StockArea;
                    stock.StockInformation.StockArea.IsDeleted = 0;
                    result += stock.StockInformation.StockArea.LoadByID();

                    stock.StockInformation.StockLocation.IsDeleted = 0;
                    stock.StockInformation.StockLocation.StockArea = stock.StockArea;
                    stock.StockInformation.StockLocation.LocationName = sLocation;
                    result += stock.StockInformation.StockLocation.LoadByID();

                    stock.StockInformation.Part.IsDeleted = 0;
                    stock.StockInformation.Part.PartNumber = sPartNumber;
                    result += stock.StockInformation.Part.LoadByID();

                    // Locate the StockInformation object.
                    stock.StockInformation.IsDeleted = 0;
                    result += stock.StockInformation.LoadByID();

                    bSerializedPart = stock.StockInformation.Part.IsSerialized;
                    bLottedParts = stock.StockInformation.Part.IsTrackedByLotNumber;
                    // The dictionary is keyed by stock information key, and Dictionary.Add throws
                    // if two grid rows resolve to the same stock record.
                    iKey = stock.StockInformation.StockInformationKey;
                    iPartKey = stock.StockInformation.Part.PartKey;

                    // Rows with zero change, or for untracked parts, need no popup.
                    if (bSerializedPart || bLottedParts)
                    {
                        // A positive change opens an entry applet for new numbers, and a negative
                        // one opens a picker over existing stock. The status is chosen the same
                        // way for both.
                        if (dblAdjQty > 0)
                        {
                            // first lets check serialized and lotted parts. Only serialized parts can not be lotted.
                            if (bSerializedPart && !bLottedParts)
                            {
                                //serialized (only) parts require serial numbers.
                                LotStockParts.Add(iKey, new PartInfo(LotSerializeStatus.BySerial, dblAdjQty, iPartKey));
                            }
                            else if (!bSerializedPart && bLottedParts)
                            {
                                //lotted (only) parts require lot numbers.
                                LotStockParts.Add(iKey, new PartInfo(LotSerializeStatus.ByLot, dblAdjQty, iPartKey));
                            }
                            else if (bSerializedPart)
                            {
                                if (bLottedParts)
                                {
                                    //serialized and lotted parts require serial and lot numbers.
                                    LotStockParts.Add(iKey, new PartInfo(LotSerializeStatus.BySerialAndLot, dblAdjQty, iPartKey));
                                }
                            }
                        }

                        else if (dblAdjQty < 0)
                        {
                            // first lets check serialized and lotted parts. Only serialized parts can not be lotted.
                            if (bSerializedPart && !bLottedParts)
                            {
                                //serialized (only) parts require serial numbers.
                                LotStockParts.Add(iKey, new PartInfo(LotSerializeStatus.BySerial, dblAdjQty, iPartKey));
                            }
                            else if (!bSerializedPart && bLottedParts)
                            {
                                //lotted (only) parts require lot numbers.
                                LotStockParts.Add(iKey, new PartInfo(LotSerializeStatus.ByLot, dblAdjQty, iPartKey));
                            }
                            else if (bSerializedPart)
                            {
                                if (bLottedParts)
                                {
                                    //serialized and lotted parts require serial and lot numbers.
                                    LotStockParts.Add(iKey, new PartInfo(LotSerializeStatus.BySerialAndLot, dblAdjQty, iPartKey));
                                }
                            }
                        }
                    }
                }

                // if there are no parts, save normally, else, open the popups to add parts.
                if (LotStockParts.Count == 0)
                {
                    // If nothing is tracked, the save runs at once. Otherwise the popups run one
                    // at a time and the last return handler saves.
                    result += MaterialsManagerSaveAdjustment();
                }
                else
                {
                    result += OpenLotStockPartPopup(LotStockParts);
                }
            }

            return result;
        }

        /// <summary>
        /// iterate over the LotStockKeys and open the applet requested
        /// </summary>
        /// <param name="LotStockParts">Generic.Dictionary with int key and PartInfo object</param>
        /// <returns>Success code.</returns>
        private Result OpenLotStockPartPopup(Dictionary<int, PartInfo> LotStockParts)
        {
            // variables
            Result result = Result.Success;
            // This fallback covers an empty dictionary: status None matches no case, so nothing
            // opens.
            PartInfo PartInfoObj = new PartInfo(LotSerializeStatus.None, 0, 1);
            int iNextKey = 0;

            // get the next LotStockKey
            foreach (KeyValuePair<int, PartInfo> kvp in LotStockParts)
            {
                // Takes whichever entry enumeration yields first and removes it, so each return
                // handler can call this method again until the dictionary is empty.
                iNextKey = kvp.Key;
                PartInfoObj = kvp.Value;
                break;
            }

            LotStockParts.Remove(iNextKey);

            switch (PartInfoObj.PartStatus)
            {
                case LotSerializeStatus.BySerial:
                    // For a positive quantity, the entry applet gets the quantity and part key and
                    // returns a session key to ReturnFromPreSavePositiveAdjust. For a negative
                    // one, the picker gets the stock key and returns its grid to
                    // ReturnFromPreSaveNegativeAdjust.
                    if (PartInfoObj.Quantity > 0)
                    {
                        // call the serialized part applet
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new EventDelegate(ReturnFromPreSavePositiveAdjust), PartInfoObj.Quantity, PartInfoObj.PartKey);
                    }
                    else
                    {
                        // call the serialized part popup applet
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new EventDelegate(ReturnFromPreSaveNegativeAdjust), iNextKey);
                    }
                    break;

                case LotSerializeStatus.ByLot:
                    if (PartInfoObj.Quantity > 0)
                    {
                        // call the lot tracked part applet
                        result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new EventDelegate(ReturnFromPreSavePositiveAdjust), PartInfoObj.Quantity, PartInfoObj.PartKey);
                    }
                    else
                    {
                        // call the lot tracked part popup applet
                        result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new EventDelegate(ReturnFromPreSaveNegativeAdjust), iNextKey);
                    }
                    break;

                case LotSerializeStatus.BySerialAndLot:
                    if (PartInfoObj.Quantity > 0)
                    {
                        // call the lot and serialized part applet
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new EventDelegate(ReturnFromPreSavePositiveAdjust), PartInfoObj.Quantity, PartInfoObj.PartKey);
                    }
                    else
                    {
                        // call the lot and serialized part popup applet
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new EventDelegate(ReturnFromPreSaveNegativeAdjust), iNextKey);
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Return From PreSaveNegativeAdjust
        /// </summary>
        /// <param name="info">Info</param>
        /// <returns>Success Code</returns>
        public Result ReturnFromPreSaveNegativeAdjust(params object[] info)
        {
            // variables
            Result result = Result.Success;

            // get the parameter
            if (info != null && info.Length > 0)
            {
                // Expects the grid state first and the part number second, as
                // LotTrackedPartPopupApplet.OnSelect passes them.
                if (info[0] is Welririx.UI.Web.Controls.GridState)
                {
                    Welririx.UI.Web.Controls.GridState gs = (Welririx.UI.Web.Controls.GridState)info[0];
                    string sPartNumber = (string)info[1];
                    if (gs != null && gs.SelectedRows.Count > 0)
                    {
                        // track if serialized or lotted
                        bool bSerial;
                        bool bLot;

                        // load the part
                        IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                        part.PartNumber = sPartNumber;
                        part.IsDeleted = 0;
                        result = part.LoadByID();

                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            bSerial = part.IsSerialized;
                            bLot = part.IsTrackedByLotNumber;

                            // convert the gird data into a 2 dimension array to pass to the transaction object
                            object[,] values = null;
                            values = GetTrackedInfo(gs, bSerial, bLot);

                            // Keyed by part number, so a later entry for the same part replaces
                            // the earlier one.
                            if (m_htTrackedParts == null)
                            {
                                m_htTrackedParts = new Hashtable();
                                m_htTrackedParts[sPartNumber] = values;
                            }
                            else
                            {
                                m_htTrackedParts[sPartNumber] = values;
                            }
                        }
                    }
                }
            }

            // if there are no parts, save normally, else, open the popups to add parts.
            if (LotStockParts.Count == 0)
            {
                // This runs even when the popup returned nothing, so a cancelled popup leaves that
                // part without tracked data and the chain still moves on.
                result += MaterialsManagerSaveAdjustment();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }

            return result;
        }
        
        /// <summary>
        /// Return From PreSavePositiveAdjust
        /// </summary>
        /// <param name="info">Info</param>
        /// <returns>Success Code</returns>
        public Result ReturnFromPreSavePositiveAdjust(params object[] info)
        {
            // variables
            Result result = Result.Success;

            // get the parameter
            if (info != null && info.Length > 0)
            {
                // Expects a session key and a part number, as LotTrackedPartApplet.OnSave returns
                // them.
                if (info[0] is string)
                {
                    string sparamKey = (string)info[0];
                    string sPartNumber = (string)info[1];
                    object selectedParts = SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, sparamKey);
                    if (selectedParts != null)
                    {
                        Object[,] values = (Object[,])selectedParts;

                        if (m_htTrackedParts == null)
                        {
                            m_htTrackedParts = new Hashtable();
                            m_htTrackedParts[sPartNumber] = values;
                        }
                        else
                        {
                            m_htTrackedParts[sPartNumber] = values;
                        }
                    }
                }
            }

            // if there are no parts, save normally, else, open the popups to add parts.
            if (LotStockParts.Count == 0)
            {
                result += MaterialsManagerSaveAdjustment();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }

            return result;
        }

        /// <summary>
        /// Get how many popups we need to go through to setup the tracked part boxes.
        /// </summary>
        /// <param name="gs">gridstate object</param>
        /// <param name="sPartColName">The Part number column</param>
        /// <param name="iPopupCount">we use this parameter inside the applet to determine how many popups to go through.</param>
        /// <returns>Success Code</returns>
        private Result PopupCount(Welririx.UI.Web.Controls.GridState gs, string sPartColName, out int iPopupCount)
        {
            // Counts grid rows whose part is serialized or lot-tracked. Because result
            // accumulates, rows after a failed part load are not counted.
            Result result = Result.Success;
            iPopupCount = 0;

            foreach (DataRow dRow in gs.Data.Table.Rows)
            {
                // get the partnumer
                string strPartNumber = dRow[sPartColName].ToString();

                // load the part to see if we need to use the popup.
                IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                part.IsDeleted = 0;
                part.PartNumber = strPartNumber;
                result += part.LoadByID();

                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    if (part.IsSerialized || part.IsTrackedByLotNumber)
                    {
                        iPopupCount += 1;
                    }
                }
            }

            return result;
        }

        private void DisplayTrackedParts(string sPartNo, ref int numTop)
        {
            string sSerialNumbers = string.Empty;
            string sLotNumbers = string.Empty;
            // GetSerialAndLotNumbers takes a table keyed by part number, so this part's array is
            // wrapped in a table of its own.
            object[,] trkdParts = (object[,])m_htTrackedParts[sPartNo];
            Hashtable sHash = new Hashtable();
            sHash.Add(sPartNo, trkdParts);


            GetSerialAndLotNumbers(sHash, out sSerialNumbers, out sLotNumbers);

            if (sSerialNumbers != string.Empty || sLotNumbers != string.Empty)
            {
                // Moves the caller's position down 20px so the tracked lines sit below the
                // transaction line and the next entry shifts with them.
                numTop = numTop + 20;
                SetupTrackedPartTemplate(sSerialNumbers, sLotNumbers, numTop);
            }
        }

        private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop)
        {
            GroupBox gbList = (GroupBox)FindControl("gbList");
            if (gbList != null)
            {
                // When both lines are shown, the lot line sits 24px below the serial line.
                int numTop = iTop;
                if (sSerialNumbers != string.Empty)
                {
                    TextTemplate ttSerial = new TextTemplate();
                    ttSerial.Width = 520;
                    ttSerial.Height = 28;
                    ttSerial.Style.Add("POSITION", "absolute");
                    ttSerial.Style.Add("TOP", numTop.ToString() + "px");
                    ttSerial.Style.Add("LEFT", "20px");
                    ttSerial.Template = "{0} {1}";

                    gbList.Controls.Add(ttSerial);

                    Welririx.UI.Web.Controls.Label lblSerialText = new Welririx.UI.Web.Controls.Label();
                    lblSerialText.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Text;
                    lblSerialText.Text = "Serial #: ";
                    lblSerialText.CssClass = "InventoryStyleClass";
                    ttSerial.Labels.Add(lblSerialText);

                    Welririx.UI.Web.Controls.Label lblSerial = new Welririx.UI.Web.Controls.Label();
                    lblSerial.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Text;
                    lblSerial.Text = sSerialNumbers;
                    ttSerial.Labels.Add(lblSerial);
                    numTop += 24;

                }

                if (sLotNumbers != string.Empty)
                {
                    TextTemplate ttLot = new TextTemplate();
                    ttLot.Width = 520;
                    ttLot.Height = 28;
                    ttLot.Style.Add("POSITION", "absolute");
                    ttLot.Style.Add("TOP", numTop.ToString() + "px");
                    ttLot.Style.Add("LEFT", "20px");
                    ttLot.Template = "{0} {1}";

                    gbList.Controls.Add(ttLot);

                    Welririx.UI.Web.Controls.Label lblLotText = new Welririx.UI.Web.Controls.Label();
                    lblLotText.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Text;
                    lblLotText.Text = "Lot #: ";
                    lblLotText.CssClass = "InventoryStyleClass";
                    ttLot.Labels.Add(lblLotText);

                    Welririx.UI.Web.Controls.Label lblLot = new Welririx.UI.Web.Controls.Label();
                    lblLot.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Text;
                    lblLot.Text = sLotNumbers;
                    ttLot.Labels.Add(lblLot);

                }
            }
        }

        /// <summary>
        /// Default Close Rule for the MaterialsManager Applet
        /// </summary>
        /// <returns>Success Code</returns>
        public override Result DefaultCloseRule()
        {
            // Returns to the parent viewer, which searches again on return.
            Result result = CloseModalView(m_ParentId,
                "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet",
                "SearchOnReturnFromAction", null);
            return result;
        }
    }
}
