/*
 * Drives a modal page that issues stock from one stock area. An InitView overload opens the page
 * and stores the selected rows or stock keys, InitialLoad builds the issue grid (or, on the
 * confirmation page, the list of created transactions), and OnRowEdit checks each quantity edit.
 * Saving has two stages: MaterialsManagerPreSaveIssue queues serialized or lot-tracked parts in
 * LotStockParts and opens one popup per queued part, each return storing tracking data in
 * m_htTrackedParts, and when the queue is empty MaterialsManagerSaveIssue creates every issue
 * inside one database transaction. Fields survive postbacks through SaveStateSettings and
 * RetrieveStateSettings, and the IssueFromReserve dialog shares its quantities and part number
 * with this applet through state values.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.AccessControl;

using Welririx.Inventory;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using static Welririx.UI.Web.Controls.GridState;
using Welririx.UI.Web.Events;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    /// Serves both the plain Issue page and the IssueFulfillment page. m_IsFulfillment chooses
    /// between them and changes the grid columns, how stock records are looked up, what gcKey holds
    /// and which checks OnRowEdit applies.
    /// </summary>
    public class MaterialsManagerIssueApplet : TransactionsApplet
    {
        /// <summary>
        /// Id under which SetDefaultValues registers the issue BO in CompList. InitialLoad seeds
        /// its header and both save methods read header values from it. InitialLoad also uses the
        /// same string as the resource key for the text of each confirmation line.
        /// </summary>
        private const string m_BO_IssueTransaction = "IssueTransaction";

        /// <summary>
        /// Rows picked on the calling grid, used only in fulfillment. InitialLoad reads cells such
        /// as gcPartNum, gcQtyAvail, gcLineItemKey and gcNeedDate from them.
        /// </summary>
        protected GridRowCollection m_SelectedRows;

        /// <summary>
        /// Stock area identifier from the caller. It seeds the BO's stock area and filters the
        /// fulfillment stock lookups. The stock-item overload of InitView fills it from its
        /// stockAreaName argument.
        /// </summary>
        protected string m_StockAreaID;

        /// <summary>
        /// Results for the confirmation page. MaterialsManagerSaveIssue clears it and adds one
        /// ArrayList per created issue holding transaction number, part number and quantity in that
        /// order. InitialLoad reads them back by those positions.
        /// </summary>
        private ArrayList m_Transactions;

        /// <summary>
        /// True when the page was opened for requisition fulfillment. It is set by every InitView
        /// overload and kept in state for later requests.
        /// </summary>
        protected bool m_IsFulfillment;

        /// <summary>
        /// Tracking data keyed by part number, each value an object[,] built by GetTrackedInfo from
        /// a serial or lot popup. The save attaches the entry for a row's part to its transaction,
        /// and the confirmation page shows it through DisplayTrackedParts. It stays null until the
        /// first popup returns with rows selected.
        /// </summary>
        private Hashtable m_htTrackedParts;

        /// <summary>
        /// Id of the parent view. DefaultCloseRule passes it to CloseModalView so the Materials
        /// Manager info viewer can run its search again on return.
        /// </summary>
        protected string m_ParentId;

        /// <summary>
        /// Stock information keys for the non-fulfillment path. InitialLoad loads each key to build
        /// one grid row.
        /// </summary>
        protected List<int> _stockItems;

        /// <summary>
        /// Page for the non-fulfillment issue. The fulfillment page is opened by its own path in
        /// InitView.
        /// </summary>
        protected override string PageUrl
        {
            get { return PagePath + "/MaterialsManager/Issue.aspx"; }
        }

        /// <summary>
        /// Registers the issue BO in CompList before any view loads. InitialLoad and the save
        /// methods then fetch it with GetByID, so it and the page share one header object.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            result += base.SetDefaultValues();

            // Preload BO Issue
            CompList.Add("Welririx.Inventory.IssueTransaction", m_BO_IssueTransaction);

            return result;
        }

        /// <summary>
        /// Writes every field to state between requests. Each key here must match the key read in
        /// RetrieveStateSettings and cleared in CleanUpStateSettings.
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
            // Keeping the popup queue lets MaterialsManagerReturnFromPreSaveIssue, which runs on a
            // later request, go on with the parts still left.
            SaveStateValue("LotStockParts", LotStockParts);

            base.SaveStateSettings();
        }

        /// <summary>
        /// Reads back, under the same keys, the values written by SaveStateSettings, then lets the
        /// base class restore its own state.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            m_SelectedRows = (GridRowCollection)GetStateValue("mSelectedRows");
            m_StockAreaID = GetStateValue("mStockAreaID").ToString();
            m_IsFulfillment = (bool)GetStateValue("mIsFulfillment");
            m_Transactions = (ArrayList)GetStateValue("mTransactions");
            m_htTrackedParts = (Hashtable)GetStateValue("SV_TrackedParts");
            m_ParentId = (string)GetStateValue("mParentId");
            _stockItems = (List<int>)GetStateValue("stockItems");
            LotStockParts = GetStateValue<Dictionary<int, LotSerializeStatus>>("LotStockParts");

            return base.RetrieveStateSettings();
        }

        /// <summary>
        /// Removes this applet's keys. These include RequestedIssueQty, QtyAvailable and
        /// IssuePartNumber, which only OnRowEdit writes for the IssueFromReserve dialog.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue("mStockAreaID");
            ClearStateValue("mSelectedRows");
            ClearStateValue("mIsFulfillment");
            ClearStateValue("mTransactions");
            ClearStateValue("SV_TrackedParts");
            ClearStateValue("RequestedIssueQty");
            ClearStateValue("QtyAvailable");
            ClearStateValue("IssuePartNumber");
            ClearStateValue("mParentId");
            ClearStateValue("stockItems");
            ClearStateValue("LotStockParts");
        }

        /// <summary>
        /// Present the Issue page
        /// </summary>
        /// <param name="selectedRows">selected rows</param>
        /// <param name="sStockAreaID">StockArea ID</param>
        /// <param name="bIsFulfillment">Is the issue added during fulfillment</param>
        /// <returns></returns>
        public Result InitView(GridRowCollection selectedRows, string sStockAreaID, bool bIsFulfillment, string ParentId)
        {
            // Stores the parent id first, then delegates to the three-argument overload, which
            // opens the window and keeps the other values.
            m_ParentId = ParentId;
            return InitView(selectedRows, sStockAreaID, bIsFulfillment);
        }

        /// <summary>
        /// Present the Issue page
        /// </summary>
        /// <param name="selectedRows">selected rows</param>
        /// <param name="sStockAreaID">StockArea ID</param>
        /// <param name="bIsFulfillment">Is the issue added during fulfillment</param>
        /// <returns></returns>
        public Result InitView(GridRowCollection selectedRows, string sStockAreaID, bool bIsFulfillment)
        {
            // The fulfillment flag picks the page, IssueFulfillment.aspx or PageUrl. Both open at
            // 1000 by 636 with the same localized title.
            Result result = Result.Success;

            // Check is the form is used during Fulfillment
            if(bIsFulfillment)
                result += OpenModalWindow(PagePath + "/MaterialsManager/IssueFulfillment.aspx", 1000, 636, LoadLocalString("WindowTitle"));
            else
                result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));

            // These are the values InitialLoad reads when the modal page loads. m_SelectedRows
            // feeds the fulfillment branch.
            m_SelectedRows = selectedRows;
            m_StockAreaID = sStockAreaID;
            m_IsFulfillment = bIsFulfillment;

            return result;
        }
        /// <summary>
        /// Opens the plain Issue page for a list of stock information keys. Fulfillment is forced
        /// off, so InitialLoad takes the load-by-key branch over _stockItems, and m_SelectedRows
        /// keeps whatever it held.
        /// </summary>
        public Result InitView(List<int> stockItems, string stockAreaName, string ParentId)
        {
            Result result = Result.Success;
            m_ParentId = ParentId;
            m_StockAreaID  = stockAreaName;
            _stockItems = stockItems;
            m_IsFulfillment = false;
            result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
            return result;
        }

        /// <summary>
        /// Builds the view for whichever page is loaded. FinishTransaction gets a list of the
        /// created issues, every page other than IssueFromReserve gets the issue grid, and
        /// IssueFromReserve gets only the base load.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            // Continue with the initial load
            result += base.InitialLoad();

            int iGridRow;
            // Confirmation page reached after a successful save.
            if(Page.ViewPage.Contains("FinishTransaction"))
            {                
                GroupBox gb = (GroupBox)FindControl("gbList");
                Label lblCount = (Label)FindControl("lblCount");
                // Header count of issues created in the last save.
                lblCount.Text = m_Transactions.Count.ToString();

                if ((m_Transactions != null) && (gb != null))
                {                    
                    // Each transaction gets a line at iTop, starting 35px down. The step is 45px
                    // per transaction, plus 20px when a tracked-part block is added. Example: with
                    // two transactions where only the first has tracking, the first line is at
                    // 35px, its block at 55px and the second line at 100px.
                    int iTop = 35;
                    String sNaviUrl = "";

                    for (iGridRow = 0;iGridRow < m_Transactions.Count; iGridRow++)
                    {
                        ArrayList a = (ArrayList)m_Transactions[iGridRow];

                        TextTemplate tt = new TextTemplate();
                        // Control ids come from the current top offset, which only grows, so each
                        // id in the loop differs.
                        tt.ID = "tt" + iTop.ToString();
                             
                        // Update screen positioning
                        result += LoadLocalString(ref sNaviUrl, m_BO_IssueTransaction, "{0}", a[2].ToString(), a[1].ToString());
                        tt.Template = sNaviUrl;
                        tt.Style.Add("POSITION", "absolute");
                        tt.Style.Add("LEFT", "20px");
                        tt.AllowInternalLineBreak = false;
                        String sTop = iTop.ToString() + "px";
                        tt.Style.Add("TOP", sTop);
                        tt.Width = 600;
                        Label lb = new Label();
                        lb.ID = "lbl" + iTop.ToString();
                        lb.Text = a[0].ToString();
                        // Clicking the transaction number raises OpenIssueInfoviewer, which opens
                        // the info viewer for that value.
                        lb.InfoViewer = "OpenIssueInfoviewer";
                        tt.Labels.Add(lb);
                        gb.Controls.Add(tt);

                        // Update tracked part information of part if there are any.
                        if (m_htTrackedParts != null) 
                        {
                            // DisplayTrackedParts may move iTop down 20px through its ref
                            // parameter, so the next line starts below the tracking block.
                            DisplayTrackedParts(a[1].ToString(), ref iTop);
                        }
                        iTop = iTop + 45;
                    }
                }
            }
            else if (!Page.ViewPage.Contains("IssueFromReserve"))
            {
                // Load the Issue Transaction BO
                IIssueTransaction oIssueTran = (IIssueTransaction)CompList.GetByID(m_BO_IssueTransaction);
                // Seeds the shared BO header with the caller's stock area and zero for work order,
                // service request and group project, so the page starts with no parent chosen.
                oIssueTran.StockArea.StockArea = m_StockAreaID;
                oIssueTran.WorkOrder.WorkOrderNumber = 0;
                oIssueTran.ServiceRequestNumber.ServiceRequestNumber = 0;
                oIssueTran.GroupProject.GroupProjectKey = 0;

                EditBox ebDate = (EditBox)FindControl("ebDate");
                if (ebDate != null)
                {
                    // Proposes today's server date as the transaction date.
                    ebDate.Value = ServerApplication.GetDateNow();
                }

                // The column names added below are the keys that OnRowEdit, both save methods and
                // the reserve-dialog handlers read back. The object arrays added as rows must list
                // values in this same column order.
                Grid gIssue = (Grid)FindControl("gIssue");
                
                // Create the grid
                DataTable dtGrid = new DataTable();
                // Add required columns to the grid
                dtGrid.Columns.Add("gcPartNumber", typeof(String));                // Part Number
                dtGrid.Columns.Add("gcIssueQty", typeof(Double));                  // Issue quantity
                dtGrid.Columns.Add("gcReservedQty", typeof(Double));               // Reserved Qty
                dtGrid.Columns.Add("gcAvailableQty", typeof(Double));              // Qty available
                dtGrid.Columns.Add("gcQtyOnHand", typeof(Double));                 // Qty on hand
                dtGrid.Columns.Add("gcUOI", typeof(String));                       // UOI
                dtGrid.Columns.Add("gcParts", typeof(Double));                     // Parts
                dtGrid.Columns.Add("gcUOS", typeof(String));                       // UOS
                dtGrid.Columns.Add("gcDescription", typeof(String));               // Description
                // Identifies the row. In fulfillment it holds the requisition line item key,
                // otherwise a running number from 1. OnRowEdit and OnReserveTransactionPopup find
                // the row by it.
                dtGrid.Columns.Add("gcKey", typeof(int));                          // Grid row
                dtGrid.Columns.Add("gcLocation", typeof(String));                  // Location
                dtGrid.Columns.Add("gcConversion", typeof(Double));                // Conversion
                dtGrid.Columns.Add("gcReserveTransactionNumber", typeof(int));     // Reserved transaction number
                dtGrid.Columns.Add("gcRequisition", typeof(int));                  // Requisition
                dtGrid.Columns.Add("gcLineItemNumber", typeof(int));               // Line Item Number
                // Add fulfillment specific columns only if form used during fulfillment
                if (m_IsFulfillment)
                {
                    // These fulfillment columns come last, so their values sit at the end of the
                    // fulfillment row array.
                    dtGrid.Columns.Add("gcRequisitionNum", typeof(int));            // Requisition (locked)
                    dtGrid.Columns.Add("gcLineItemNum", typeof(int));               // Line Item Number (locked)
                    dtGrid.Columns.Add("gcRequestedQty", typeof(Double));           // Requested Qty
                    dtGrid.Columns.Add("gcNeedDate", typeof(DateTime));             // Need Date
                }

                // Populate the grid
                iGridRow = 1;

                // Fulfillment rows are matched to stock records through a query. Plain rows are
                // loaded by stock information key.
                if(m_IsFulfillment)
                {
                    IStockInformation oStockInformation;
                    oStockInformation = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");

                    string sStockInformationObj = "Inventory";
                    string sPartDBField;
                    string sPartNumber;
                    DBOperativeCollection CritCol = new DBOperativeCollection();

                    // For each selected row, the query looks for the non-deleted, primary-location
                    // stock record of that part in m_StockAreaID, with part and stock area also
                    // non-deleted. The component and criteria collection are reused, so both are
                    // cleared at the start of each pass.
                    foreach (GridRow row in this.m_SelectedRows)
                    {
                        sPartNumber = row.Cells["gcPartNum"].Value.ToString();
                        oStockInformation.Clear();

                        CritCol.Clear();
                        sPartDBField = "StockInformation.Part.PartNumber";
                        CritCol.Add(new IDOperativeByCommonID(sStockInformationObj, sPartDBField, ComparisonOperator.EqualsTo, sPartNumber));
                        sPartDBField = "StockInformation.Part.IsDeleted";
                        CritCol.Add(new IDOperativeByCommonID(sStockInformationObj, sPartDBField, ComparisonOperator.EqualsTo, 0));

                        sPartDBField = "StockInformation.StockArea.StockArea";
                        CritCol.Add(new IDOperativeByCommonID(sStockInformationObj, sPartDBField, ComparisonOperator.EqualsTo, m_StockAreaID));
                        sPartDBField = "StockInformation.StockArea.IsDeleted";
                        CritCol.Add(new IDOperativeByCommonID(sStockInformationObj, sPartDBField, ComparisonOperator.EqualsTo, 0));
                        
                        sPartDBField = "StockInformation.IsDeleted";
                        CritCol.Add(new IDOperativeByCommonID(sStockInformationObj, sPartDBField, ComparisonOperator.EqualsTo, 0));

                        sPartDBField = "StockInformation.PrimaryLocation";
                        CritCol.Add(new IDOperativeByCommonID(sStockInformationObj, sPartDBField, ComparisonOperator.EqualsTo, 'Y'));
                        result += oStockInformation.Load(CritCol);

                        // A zero conversion factor would divide by zero, so such parts get no row.
                        // Stock quantities are divided by QuantityPerUOI to show them in issue
                        // units. Example: 120 on hand at 12 per issue unit shows as 10. Here
                        // reserved comes from the stock record, while available and on hand come
                        // from the caller's row.
                        if(oStockInformation.QuantityPerUOI != 0)
                        {
                            // Add the part to the grid
                            dtGrid.Rows.Add(new object[]{
                                    sPartNumber,                                                                                //gcPartNumber
                                    0,                                                                                          //gcIssueQty
                                    oStockInformation.QuantityReserved/oStockInformation.QuantityPerUOI,                        //gcReservedQty
                                    Converter.CastToDouble(row.Cells["gcQtyAvail"].Value)/oStockInformation.QuantityPerUOI,     //gcAvailableQty
                                    Converter.CastToDouble(row.Cells["gcQtyOnHand"].Value)/oStockInformation.QuantityPerUOI,    //gcQtyOnHand
                                    oStockInformation.IssueUnitOfMeasure.Code,                                                  //gcUOI
                                    0,                                                                                          //gcParts
                                    oStockInformation.Part.StockUnitOfMeasure.Code,                                             //gcUOS
                                    row.Cells["gcDescription"].Value.ToString(),                                                //gcDescription
                                    Converter.CastToInt(row.Cells["gcLineItemKey"].Value),                                      //gcKey
                                    "",                                                                                         //gcLocation
                                    oStockInformation.QuantityPerUOI,                                                           //gcConversion
                                    0,                                                                                          //gcReserveTransactionNumber (currently null)
                                    0,                                                                                          //gcRequisition (currently null)
                                    0,                                                                                          //gcLineItemNumber (currently null)
                                    // Add fulfillment specific data only if form used during fulfillment
                                    Converter.CastToInt(row.Cells["gcRequisitionNum"].Value),                                   //gcRequisitionNum
                                    Converter.CastToInt(row.Cells["gcLineItem"].Value),                                         //gcLineItemNum
                                    Converter.CastToDouble(row.Cells["gcReqQty"].Value),                                        //gcRequestedQty
                                    DateTime.Parse(row.Cells["gcNeedDate"].Value.ToString())                                    //gcNeedDate
                                    });
                            // Advances the counter in step with added rows, although gcKey here
                            // comes from gcLineItemKey.
                            iGridRow++;
                        }
                    }
                }
                else
                {
                    // One component is reused for every key in _stockItems.
                    IStockInformation oStockInformation = base.NewComponent<IStockInformation>();

                    foreach (int item in _stockItems)
                    {
                        oStockInformation.StockInformationKey = item;

                        Result stockLoad = oStockInformation.LoadByKey();
                        result += stockLoad;

                        // A key that fails to load or finds no data is skipped, but its result is
                        // still added to result.
                        if (stockLoad.IsSuccess && !stockLoad.IsNoDataFound && oStockInformation.QuantityPerUOI != 0)
                        {
                            // Here the location comes from the stock record. The save later uses
                            // gcLocation to find the exact stock record by location name, and
                            // gcKey takes the running counter.
                            dtGrid.Rows.Add(new object[]{
                                                    oStockInformation.Part.PartNumber,                                                                 //gcPartNumber
                                                    0,                                                                                          //gcIssueQty
                                                    oStockInformation.QuantityReserved/oStockInformation.QuantityPerUOI,                        //gcReservedQty
                                                    oStockInformation.QuantityAvailable/oStockInformation.QuantityPerUOI,     //gcAvailableQty
                                                    oStockInformation.QuantityOnHand/oStockInformation.QuantityPerUOI,    //gcQtyOnHand
                                                    oStockInformation.IssueUnitOfMeasure.Code,                                                  //gcUOI
                                                    0,                                                                                          //gcParts
                                                    oStockInformation.Part.StockUnitOfMeasure.Code,                                             //gcUOS
                                                    oStockInformation.Part.Description,                                //gcDescription
                                                    iGridRow,                                                                                          //gcKey
                                                    oStockInformation.StockLocation.LocationName,                                                       //gcLocation
                                                    oStockInformation.QuantityPerUOI,                                                           //gcConversion
                                                    0,                                                                                          //gcReserveTransactionNumber (currently null)
                                                    0,                                                                                          //gcRequisition (currently null)
                                                    0                                                                                          //gcLineItemNumber (currently null)
                                                    });
                            iGridRow++;
                        }

                    }
                }

                // The grid is filled only if the control exists on the loaded page.
                if(gIssue != null)
                {
                    result += gIssue.AddData(dtGrid);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates one issue per grid row with a positive issue quantity, all inside the AddIssTran
        /// database transaction, using a single reused BO. Each row copies header values from the
        /// CompList BO, resolves its stock record, is checked and is then added. The first error
        /// stops the loop, rolls back every issue and turns known result codes into localized
        /// messages. On success the transaction is committed and the view moves to
        /// FinishTransaction.aspx, which lists m_Transactions.
        /// </summary>
        public Result MaterialsManagerSaveIssue()
        {
            Result result = Result.Success;

            int iRequisition = 0, iLineItemNumber = 0;
            bool bIsValid, bIsHardStop;
            string sMsg;

            // Get the control
            GridState gsc = (GridState)GetControlValueContaining("gIssue");
            
            // Validate page controls
            bool bValidationError = !ValidatePageControls();

            // Validate any child applet on this page
            result += ValidateChildApplets();

            // Get the original BO
            IIssueTransaction oOriginalIssTran = (IIssueTransaction)CompList.GetByID(m_BO_IssueTransaction);
            
            // Create a new BO
            IIssueTransaction oNewIssTran = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");

            // Used in fulfillment to find the primary-location stock record for each row's part.
            IStockInformationCollection col = (IStockInformationCollection)NewComponent("Welririx.Inventory.StockInformationCollection");
            DBOperativeCollection critCol = new DBOperativeCollection();

            // Reset so that a retried save lists only the issues created by this attempt.
            if (m_Transactions == null)
            {
                m_Transactions = new ArrayList();
            }
            else
            {
                m_Transactions.Clear();
            }

            // Loop through the grid
            string sPartNumber;
            double dQtyIssue;
            string sLocation = "";
            // One named transaction spans all rows. Either every issue is committed or, after any
            // error, all are rolled back below.
            result += oNewIssTran.BeginTransaction("AddIssTran");
            foreach (DataRow dr in gsc.Data.Table.Rows)        
            {
                ArrayList a = new ArrayList();

                // The same BO serves every row, so it is cleared before the row's values are set.
                result += oNewIssTran.Clear();

                // Retrieve values from grid
                sPartNumber = dr["gcPartNumber"].ToString();
                dQtyIssue = Converter.CastToDouble(dr["gcIssueQty"]);
                double dQtyReserved = Converter.CastToDouble(dr["gcReservedQty"]);
                double dQtyAvail = Converter.CastToDouble(dr["gcAvailableQty"]);
                iRequisition = Converter.CastToInt(dr["gcRequisition"]);
                iLineItemNumber = Converter.CastToInt(dr["gcLineItemNumber"]);

                // Apply main issue transaction details.
                oNewIssTran.ReceivedBy = oOriginalIssTran.ReceivedBy;
                oNewIssTran.SourceBudgetKey = oOriginalIssTran.SourceBudgetKey;
                oNewIssTran.DestinationBudgetKey = oOriginalIssTran.DestinationBudgetKey;
                // Budgets, parent references, date and comments come from the CompList BO the page
                // edited, so every issue in the batch shares them.
                oNewIssTran.WorkOrder.WorkOrderNumber = oOriginalIssTran.WorkOrder.WorkOrderNumber;
                oNewIssTran.GroupProject.GroupProjectKey = oOriginalIssTran.GroupProject.GroupProjectKey;
                oNewIssTran.ServiceRequestNumber.ServiceRequestNumber = oOriginalIssTran.ServiceRequestNumber.ServiceRequestNumber;

                oNewIssTran.StockArea = oOriginalIssTran.StockArea;
                oNewIssTran.TransactionDateTime = oOriginalIssTran.TransactionDateTime;
                oNewIssTran.Comments = oOriginalIssTran.Comments;
                // The issuing employee is always the signed-in user, not a value taken from the
                // page.
                oNewIssTran.TransactionBy.EmployeeID = this.CurrentUser.Employee.EmployeeID;

                oNewIssTran.RequisitionLineItem.LineItem = iLineItemNumber;
                oNewIssTran.RequisitionLineItem.Requisition.RequisitionKey = iRequisition;
                // Loads the requisition line item from the grid's requisition and line item
                // number. Both are 0 unless the requisition popup filled them.
                result += oNewIssTran.RequisitionLineItem.Load();
                oNewIssTran.ReservedTransactionNumber.TransactionNumber = Converter.CastToInt(dr["gcReserveTransactionNumber"]);

                // Load the stock area
                oNewIssTran.StockArea.IsDeleted = 0;
                result += oNewIssTran.StockArea.LoadByID();


                // Check if the form is used during fulfillment
                // IF yes => Line item is not necessary
                if( m_IsFulfillment )
                {
                    // Load the Stock Information
                    critCol.Clear();
                    // Fulfillment rows carry only a part number, so the stock record used is the
                    // primary-location, non-deleted one for that part in m_StockAreaID. If none is
                    // found, StockInformation keeps whatever Clear left.
                    critCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.EqualsTo, m_StockAreaID));
                    critCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.EqualsTo, sPartNumber));
                    critCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.EqualsTo, 'Y'));
                    critCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.EqualsTo, 0));

                    result += col.Load(critCol);

                    if ((result.IsSuccess) && (col.Count > 0))
                    {
                        oNewIssTran.StockInformation = (IStockInformation)col[0];
                    }

                    // In fulfillment gcKey is the requisition line item key, which ties the issue
                    // to that line item.
                    oNewIssTran.RequisitionLineItem.LineItemSingleKey = Converter.CastToInt(dr["gcKey"]);
                }
                else
                {
                    // Validate the Requisition Part 
                    // Check if it is for hard stop or warning
                    result += ValidateRequisition_IssueTransaction(iRequisition, iLineItemNumber, sPartNumber, out bIsValid, out sMsg, out bIsHardStop);

                    // If bIsValid == FALSE & issue transaction is not a "bulk" issue ---> Display a warning
                    // Warning only displayed once, as if 1 item is bad all issue transactions will be skipped,
                    // so always check for Hard Stop every time through
                    if(!bIsValid)
                    {
                        // Only the first invalid row opens a message box. Setting bValidationError
                        // also makes the loop break after this row, so nothing is saved.
                        if(!bValidationError)
                        {
                            bValidationError = true;
                            result += OpenMessageBox(sMsg);
                        }
                    }

                    // Without a primary-location rule, the stock record is resolved step by step:
                    // stock area, then the row's location by name within it, then the part, then
                    // the stock information for that combination.
                    sLocation = dr["gcLocation"].ToString();

                    // Load the Stock Area
                    oNewIssTran.StockInformation.StockArea = oNewIssTran.StockArea;
                    oNewIssTran.StockInformation.StockArea.IsDeleted = 0;
                    result += oNewIssTran.StockInformation.StockArea.LoadByID();

                    // Load the Location
                    oNewIssTran.StockInformation.StockLocation.IsDeleted = 0;
                    oNewIssTran.StockInformation.StockLocation.StockArea = oNewIssTran.StockArea; 
                    oNewIssTran.StockInformation.StockLocation.LocationName = sLocation;
                    result += oNewIssTran.StockInformation.StockLocation.LoadByID();

                    // Load the Part
                    oNewIssTran.StockInformation.Part.IsDeleted = 0;
                    oNewIssTran.StockInformation.Part.PartNumber = sPartNumber;
                    result += oNewIssTran.StockInformation.Part.LoadByID();

                    // Load Stock Information
                    oNewIssTran.StockInformation.IsDeleted = 0;
                    result += oNewIssTran.StockInformation.LoadByID();
                }

                // Load the Part
                oNewIssTran.Part = oNewIssTran.StockInformation.Part;

                // If Issue Quantity is > 0, create the Issue Transaction
                if (dQtyIssue > 0)
                {
                    
                    // Rows with zero issue quantity still go through the lookups and requisition
                    // check above, but create no transaction.
                    oNewIssTran.UnitOfIssue.Code = oNewIssTran.StockInformation.IssueUnitOfMeasure.Code;

                    //Declare variables for check wo, gp, sr are available
                    int woNum = oNewIssTran.WorkOrder.WorkOrderNumber;
                    int gpNum = oNewIssTran.GroupProject.GroupProjectKey;
                    int srNum = oNewIssTran.ServiceRequestNumber.ServiceRequestNumber;

                    // The issue may point to at most one parent. The accepted cases are a work
                    // order number above 1 alone, a group project key above 0 alone, a service
                    // request above 0 alone, or none of them. Example: work order 0, group project
                    // 5, service request 0 passes. Work order 10 with group project 5 fails and
                    // puts FillOneBox on GroupBox1.
                    if (!((woNum > 1 && gpNum == 0 && srNum == 0) || (woNum == 0 && gpNum > 0 && srNum == 0) || (woNum == 0 && gpNum == 0 && srNum > 0) || (woNum == 0 && gpNum == 0 && srNum == 0)))
                    {
                        string strMessage = "FillOneBox";
                        LoadLocalString(ref strMessage, strMessage);
                        CmdSetValidationMsg cmdSetValidationMsg = new CmdSetValidationMsg("GroupBox1", strMessage);
                        this.Page.AddCommand(cmdSetValidationMsg);
                        bValidationError = true;
                    }

                    // First Validation: Do we have valid combinations
                    if (!bValidationError)
                    {
                        // Runs only if every earlier check passed, and checks the issue against
                        // its requisition line item.
                        bValidationError = !(IssueValidForRequisition(oNewIssTran));
                    }

                    // If all is ok, save.  If not, break the loop and step out.
                    if (!bValidationError)
                    {
                        try
                        {
                            // Set the tracked part number
                            if ((m_htTrackedParts != null) && (m_htTrackedParts.ContainsKey(sPartNumber)))
                            {
                                // Tracking data gathered by the popups is attached by part number.
                                // Parts without an entry are added with no tracked data.
                                object[,] oData = (object[,])m_htTrackedParts[sPartNumber];
                                oNewIssTran.TrackedParts = oData;
                            }

                            // Set the issued quantity
                            oNewIssTran.Quantity = dQtyIssue;

                            // Call the process for new stock Add
                            oNewIssTran.ProcessCollectionsRecursively = true;

                            double newBalance = 0.0;
                            // AddIssue's result joins the running result. A failure here,
                            // including the tracked-part and quantity codes handled after the
                            // loop, ends the batch.
                            result += oNewIssTran.AddIssue(ref newBalance, true);

                            // check creating issue success
                            if(result.IsSuccess)
                            {
                                //check if auto record issue material costing
                                string createIssue = GetCreateIssueMaterialCostingMethod(oNewIssTran);
                                // With Auto Record costing, a material usage record is also added
                                // to the parent. The checks run in the order work order, group
                                // project, service request, and each requires a value above 1.
                                if (createIssue == "Auto Record")
                                {
                                    //determine parent of issue transaction is WO, GP, SR
                                    if (oNewIssTran.WorkOrder.WorkOrderNumber > 1)
                                    {
                                        result += AddWorkOrderNewMaterialUsageAutoRecord(oNewIssTran);
                                    }
                                    else if (oNewIssTran.GroupProject.GroupProjectKey > 1)
                                    {
                                        result += AddGroupProjectNewMaterialUsageAutoRecord(oNewIssTran);
                                    }
                                    else if (oNewIssTran.ServiceRequestNumber.ServiceRequestNumber > 1)
                                    {
                                        result += AddServiceRequestNewMaterialUsageAutoRecord(oNewIssTran);
                                    }
                                }

                                // Stored in the order InitialLoad reads: transaction number, part
                                // number, quantity.
                                a.Add(oNewIssTran.TransactionNumber);
                                a.Add(oNewIssTran.Part.PartNumber);
                                a.Add(oNewIssTran.Quantity);
                                m_Transactions.Add(a);
                            }
                            else
                            {
                                // A failed AddIssue sets the flag, so the loop breaks and the
                                // batch is rolled back.
                                bValidationError = true;
                            }
                        }
                        catch (Exception exc)
                        {
                            // An exception is shown in an error box and handled like any other
                            // failure, so the whole batch is rolled back.
                            OpenErrorBox(exc);
                            bValidationError = true;
                        }
                    }
                }

                // Stops at the first failing row. Later rows are never read, so the rollback
                // covers only what was added.
                if (bValidationError)
                    break;
            }

            // Check if successfully added all the transactions. If so, refresh the form
            if (result.IsSuccess && !bValidationError)
            {
                // Commit the transaction
                result += oNewIssTran.CommitTransaction("AddIssTran");

                // Show the confirmation page
                result += SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");
            }
            else
            {
                // Any failure, including a warning-only requisition check, rolls back every issue
                // added so far in this batch.
                result += oNewIssTran.RollBackTransaction("AddIssTran");

                // Each matching code replaces result with the outcome of its message box. Because
                // the checks run in sequence, later checks see that new result rather than the
                // original code.
                if(result.Code == 1254996)        //Tracked Qty <> Issue Qty
                {
                    //Could not save stock information due to errors while adding transactions.
                    sMsg = "QuantitiesNotMatch";
                    sMsg = LoadLocalString(sMsg, typeof(TransactionsApplet));
                    result = OpenMessageBox(sMsg);
                }

                if(result.Code == 1254994)        //Tracked Parts must be specified 
                {
                    //Could not save stock information due to errors while adding transactions.
                    sMsg = "TrackedPartsRequired";
                    sMsg = LoadLocalString(sMsg, typeof(TransactionsApplet));
                    result = OpenMessageBox(sMsg);
                }

                // Quantity is less than requisition
                if(result.Code == 1254990)
                {
                    // The business layer's own description is shown as is.
                    result = this.OpenMessageBox(result.Description);
                }

                if(result.Code == 1256999)
                {
                    sMsg = "BulkNoUnitCost";
                    // The part number comes from the BO as last set, which is the row that stopped
                    // the loop.
                    sMsg = this.LoadLocalString(sMsg,typeof(TransactionsApplet),oNewIssTran.Part.PartNumber);
                    result = this.OpenMessageBox(sMsg);
                }
            }

            return result;
        }

        /// <summary>
        /// Queue of stock information keys that still need a serial or lot popup, each with the
        /// kind of popup to open. MaterialsManagerPreSaveIssue fills it, OpenLotStockPartPopup
        /// removes one entry per popup, and an empty queue lets MaterialsManagerSaveIssue run.
        /// </summary>
        Dictionary<int, LotSerializeStatus> LotStockParts = new Dictionary<int, LotSerializeStatus>();

        /// <summary>
        /// Checks the first updated grid row after an edit and writes back corrections. Only when
        /// every check passes are the edits accepted and the grid refreshed; otherwise the edits
        /// are not accepted and a validation message or dialog is shown.
        /// </summary>
        public Result OnRowEdit()
        {
            Result result = Result.Success;
            GridState gsc = (GridState)GetControlValueContaining("gIssue");
            bool bIsValid = true;

            if (gsc.UpdatedRows.Count > 0)
            {
                double dIssueQty = Converter.CastToDouble(gsc.UpdatedRows[0].Cells["gcIssueQty"].Value);
                double dReservedQty = Converter.CastToDouble(gsc.UpdatedRows[0].Cells["gcReservedQty"].Value);
                double dAvailableQty = Converter.CastToDouble(gsc.UpdatedRows[0].Cells["gcAvailableQty"].Value);
                double dConversion = Converter.CastToDouble(gsc.UpdatedRows[0].Cells["gcConversion"].Value);
                double dParts = 0.0;
                // Column index used to reset a negative quantity: 1 normally, 6 in fulfillment.
                int iDecColumn = 1;

                if (m_IsFulfillment)
                {
                    iDecColumn = 6;
                }

                // Example with 10 available and 5 reserved: asking for 12 opens the
                // IssueFromReserve dialog, while asking for 16 shows NotEnoughQty and resets the
                // quantity to 0.
                if (dIssueQty > dAvailableQty)
                {
                    string sMsg = "NotEnoughQty";
                    result += LoadLocalString(ref sMsg, sMsg);

                    // If required quantity is available in Reserve, pop up message event....
                    if (dIssueQty <= (dAvailableQty + dReservedQty))
                    {
                        // The dialog's handlers read these keys to set the row's quantity after
                        // the user's choice. CleanUpStateSettings removes them.
                        SaveStateValue("RequestedIssueQty", dIssueQty);
                        SaveStateValue("QtyAvailable", dAvailableQty);
                        SaveStateValue("IssuePartNumber", gsc.UpdatedRows[0].Cells["gcPartNumber"].Value.ToString());

                        result = OpenModalWindow(PagePath + "/IssueFromReserve.aspx", 630, 286, "Choose an option");
                        bIsValid = false;
                    }
                    else
                    {
                        result += SetValidationMessage("gIssue!gcIssueQty", sMsg);
                        result += gsc.SetCellValue("_EDITOR_RECORD_", gsc.Columns["gcIssueQty"], 0);
                        bIsValid = false;
                    }
                }

                // A negative quantity is reset to 0 through the column chosen by iDecColumn.
                if ((dIssueQty < 0))
                {
                    string sMsg = "NegativeIssueQty";
                    result += LoadLocalString(ref sMsg, sMsg);
                    result += SetValidationMessage("gIssue!gcIssueQty", sMsg);
                    result += gsc.SetCellValue("_EDITOR_RECORD_", gsc.Columns[iDecColumn], 0);
                    bIsValid = false;
                }

                // Shows the quantity in stock units. Example: 3 issue units at conversion 12 gives
                // 36 in gcParts. It is written to the row whose gcKey matches, even when a check
                // above failed.
                dParts = dIssueQty * dConversion;
                result += gsc.SetCellValue(gsc.UpdatedRows[0].Cells["gcKey"].Value, gsc.Columns["gcParts"], dParts);

                // If during fulfillment (all information is disregarded) ==> User cannot issue more than needed.
                if (m_IsFulfillment)
                {
                    // In fulfillment, gcKey is the line item key, so the line item is loaded to
                    // find how much is still open.
                    int iLineItemKey = Converter.CastToInt(gsc.UpdatedRows[0].Cells["gcKey"].Value);
                    ILineItemSingle oSingleLine = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");
                    oSingleLine.LineItemSingleKey = iLineItemKey;
                    result += oSingleLine.Load();

                    // Open quantity is ordered minus already issued, scaled by the part's
                    // QuantityPerStockUnitOfMeasure when positive. Example: 10 ordered, 4 issued,
                    // factor 2 gives 12. A larger issue quantity is capped to that value.
                    double dRequiredQty = oSingleLine.Quantity - oSingleLine.QuantityIssued;
                    if (oSingleLine.Part.QuantityPerStockUnitOfMeasure > 0)
                    {
                        dRequiredQty = dRequiredQty * oSingleLine.Part.QuantityPerStockUnitOfMeasure;
                    }

                    // Check that not too much is being set to issue

                    if (dIssueQty > dRequiredQty)
                    {
                        string sMsg = "GreaterThanNeeded";
                        result += LoadLocalString(ref sMsg, sMsg);
                        result += SetValidationMessage("gIssue!gcIssueQty", sMsg);
                        result += gsc.SetCellValue("_EDITOR_RECORD_", gsc.Columns["gcIssueQty"], dRequiredQty);
                        bIsValid = false;
                    }
                }
                else
                {
                    // Check if the line is based off the optional requistion.  If so verify the selection.
                    bool bIsHardStop;
                    string sMsg;
                    bool bIsRequisitionValid;

                    // Outside fulfillment, the optional requisition on the row is checked against
                    // the part, and any message goes to the gcRequisition column.
                    int iRequisition = Converter.CastToInt(gsc.UpdatedRows[0].Cells["gcRequisition"].Value);
                    int iLineItemNumber = Converter.CastToInt(gsc.UpdatedRows[0].Cells["gcLineItemNumber"].Value);
                    string sPartNumber = gsc.UpdatedRows[0].Cells["gcPartNumber"].Value.ToString();

                    result += ValidateRequisition_IssueTransaction(iRequisition, iLineItemNumber, sPartNumber, out bIsRequisitionValid, out sMsg, out bIsHardStop);
                    if (!bIsRequisitionValid)
                    {
                        bIsValid = false;
                        result += SetValidationMessage("gIssue!gcRequisition", sMsg);
                    }
                }
            }

            // If there is no error, accept changes
            if (bIsValid)
            {
                // Commits the edit, resyncs the view with no filter and redraws the grid.
                result += gsc.AcceptEdits();
                result += gsc.SynchronizeDataView("");
                result += gsc.Refresh(true);
            }

            return result;
        }

        /// <summary>
        /// Raised by the transaction labels on the confirmation page. It passes the clicked
        /// control's value to the transaction info viewer.
        /// </summary>
        public Result OpenIssueInfoviewer()
        {
            Result result = Result.Success;

            // VContext.SourceID names the control that raised the event.
            Object oResult = GetControlValueContaining(VContext.SourceID);

            String sParsedResult = oResult.ToString();

            if (sParsedResult != null)
            {
                result += CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, sParsedResult);
            }
            return result;
        }

        /// <summary>
        /// Finds the stock record of the row being edited from the ebStockArea box, the row's part
        /// number and its location, then opens the reserve transaction lookup for it. The chosen
        /// reservation comes back through OnReturnFromReserveTransactionPopup. If any lookup fails
        /// or finds nothing, no popup opens.
        /// </summary>
        public Result OnReserveTransactionPopup()
        {
            Result result = Result.Success;
            int iStockAreaKey = 0;
            string sLocation = "";

            // Retrieve the values
            String sStockArea = GetControlValueContaining("ebStockArea").ToString();
            // An empty stock area box leaves the key at 0 for the lookups below.
            if (sStockArea.Length > 0)
            {
                IStockArea oStockArea = (IStockArea)NewComponent("Welririx.Inventory.StockArea");
                oStockArea.IsDeleted = 0;
                oStockArea.StockArea = sStockArea;
                result += oStockArea.LoadByID();

                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    iStockAreaKey = oStockArea.StockAreaKey;
                }
            }

            GridState gIssue = (GridState)GetControlValueContaining("gIssue");
            if ((gIssue != null) && (gIssue.EditorKey != null))
            {
                int iEditorKey = Converter.CastToInt(gIssue.EditorKey);

                int iKeyValue;
                string sPartNumber = null;

                // Scans every row for the editor's gcKey. If several match, the last one wins; if
                // none match, the part number stays null.
                foreach (DataRow dr in gIssue.Data.Table.Rows)
                {
                    iKeyValue = Converter.CastToInt(dr["gcKey"]);
                    if (iKeyValue == iEditorKey)
                    {
                        sPartNumber = dr["gcPartNumber"].ToString();
                        sLocation = dr["gcLocation"].ToString();
                    }
                }

                IPartCatalog oPart = NewComponent<IPartCatalog>();
                oPart.PartNumber = sPartNumber;
                oPart.IsDeleted = 0;
                result += oPart.LoadByID();

                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    IStockLocation oStockLocation = NewComponent<IStockLocation>();
                    oStockLocation.StockArea.StockAreaKey = iStockAreaKey;
                    // An empty or null location is sent as a single space.
                    oStockLocation.LocationName = String.IsNullOrEmpty(sLocation) ? " " : sLocation;
                    oStockLocation.IsDeleted = 0;
                    result += oStockLocation.LoadByID();
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        IStockInformation oStockInformation = NewComponent<IStockInformation>();
                        oStockInformation.StockArea.StockAreaKey = iStockAreaKey;
                        oStockInformation.Part.PartKey = oPart.PartKey;
                        oStockInformation.StockLocation.StockLocationKey = oStockLocation.StockLocationKey;
                        oStockInformation.IsDeleted = 0;
                        result += oStockInformation.LoadByID();

                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            // The lookup gets the stock information key, and its reply goes to
                            // OnReturnFromReserveTransactionPopup.
                            result = CallChildApplet("Welririx.Inventory.Transactions.ReserveTransactionLookupApplet", new EventDelegate(OnReturnFromReserveTransactionPopup), oStockInformation.StockInformationKey, true);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the first cell of the first selected row in the lookup's grid as the reserve
        /// transaction number.
        /// </summary>
        public Result OnReturnFromReserveTransactionPopup(params object[] parameters)
        {
            Result result = Result.Success;

            if (parameters != null && parameters.Length > 0 && parameters[0] is GridState)
            {
                GridState gsDisplay = (GridState)parameters[0];
                if (gsDisplay.SelectedRows.Count > 0)
                {
                    // MaterialsManagerSaveIssue later copies this column into the issue's
                    // ReservedTransactionNumber.
                    result += SetControlValue("gIssue!gcReserveTransactionNumber", gsDisplay.SelectedRows[0].Cells[0].Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Declared with new, so it hides the base handler only when called through this type. It
        /// opens the requisition line item popup with no argument.
        /// </summary>
        public new Result OnRequisitionPopup()
        {
            Result result = Result.Success;

            result += CallChildApplet("Welririx.Inventory.Transactions.RequisitionLineItemPopupApplet", new EventDelegate(OnReturnFromRequisitionPopup), null);

            return result;
        }

        /// <summary>
        /// Expects exactly two values, requisition then line item number. Any other count leaves
        /// the grid unchanged.
        /// </summary>
        public Result OnReturnFromRequisitionPopup(params object[] parameters)
        {
            Result result = Result.Success;

            if (parameters != null && parameters.Length == 2)
            {
                int iRequisition = Converter.CastToInt(parameters[0]);
                int iLineItemNumber = Converter.CastToInt(parameters[1]);

                // These are the columns MaterialsManagerSaveIssue and OnRowEdit read for the
                // requisition check.
                SetControlValue("gIssue!gcRequisition", iRequisition);
                SetControlValue("gIssue!gcLineItemNumber", iLineItemNumber);
            }

            return result;
        }

        /// <summary>
        /// First stage of saving. Each row's stock record is resolved as in
        /// MaterialsManagerSaveIssue, and serialized or lot-tracked parts are queued in
        /// LotStockParts by stock information key. With an empty queue the save runs at once;
        /// otherwise the first popup opens, and the save runs only after the last popup returns.
        /// Rows are checked whatever their issue quantity, and two rows on one stock record share a
        /// single queue entry.
        /// </summary>
        public Result MaterialsManagerPreSaveIssue()
        {
            Result result = Result.Success;

            // Get the original BO
            IIssueTransaction oOriginalIssTran = (IIssueTransaction)CompList.GetByID(m_BO_IssueTransaction);

            // Create a new BO
            IIssueTransaction oNewIssTran = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");

            IStockInformationCollection col = (IStockInformationCollection)NewComponent("Welririx.Inventory.StockInformationCollection");
            DBOperativeCollection critCol = new DBOperativeCollection();

            // Get the grid
            GridState gsc = (GridState)GetControlValueContaining("gIssue");
            // Starts a fresh queue so leftovers from an earlier attempt are dropped.
            LotStockParts = new Dictionary<int, LotSerializeStatus>();
            bool IsSerialized = false;
            bool IsLotTracked = false;
            int iStockInformationKey = 1;

            if (gsc != null)
            {
                string sPartNumber;

                // Loop through the grid
                foreach (DataRow dr in gsc.Data.Table.Rows)
                {
                    // Apply main issue transaction details.
                    oNewIssTran.Clear();

                    // Retrieve values from grid
                    sPartNumber = dr["gcPartNumber"].ToString();

                    // Load the stock area
                    oNewIssTran.StockArea.StockArea = oOriginalIssTran.StockArea.StockArea;
                    oNewIssTran.StockArea.IsDeleted = 0;
                    result += oNewIssTran.StockArea.LoadByID();

                    // Check if the form is used during fulfillment
                    // IF yes => Line item is not necessary
                    if (m_IsFulfillment)
                    {
                        // Load the Stock Information
                        critCol.Clear();
                        critCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.EqualsTo, m_StockAreaID));
                        critCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.EqualsTo, sPartNumber));
                        critCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.EqualsTo, 'Y'));
                        critCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.EqualsTo, 0));

                        result += col.Load(critCol);

                        if ((result.IsSuccess) && (col.Count > 0))
                        {
                            oNewIssTran.StockInformation = (IStockInformation)col[0];
                        }
                    }
                    else
                    {
                        string sLocation = dr["gcLocation"].ToString();
                        // Load the Stock Area
                        oNewIssTran.StockInformation.StockArea = oNewIssTran.StockArea;
                        oNewIssTran.StockInformation.StockArea.IsDeleted = 0;
                        result += oNewIssTran.StockInformation.StockArea.LoadByID();

                        // Load the Location
                        oNewIssTran.StockInformation.StockLocation.IsDeleted = 0;
                        oNewIssTran.StockInformation.StockLocation.StockArea = oNewIssTran.StockArea;
                        oNewIssTran.StockInformation.StockLocation.LocationName = sLocation;
                        result += oNewIssTran.StockInformation.StockLocation.LoadByID();

                        // Load the Part
                        oNewIssTran.StockInformation.Part.IsDeleted = 0;
                        oNewIssTran.StockInformation.Part.PartNumber = sPartNumber;
                        result += oNewIssTran.StockInformation.Part.LoadByID();

                        // Load Stock Information
                        oNewIssTran.StockInformation.IsDeleted = 0;
                        result += oNewIssTran.StockInformation.LoadByID();
                    }
                    // The part's flags decide whether a popup is needed and which kind.
                    IsSerialized = oNewIssTran.StockInformation.Part.IsSerialized;
                    IsLotTracked = oNewIssTran.StockInformation.Part.IsTrackedByLotNumber;
                    iStockInformationKey = oNewIssTran.StockInformation.StockInformationKey;

                    // Serialized only maps to JustSerialize, lot only to JustLot, and both to
                    // BothSerAndLotTracked.
                    if (IsSerialized || IsLotTracked)
                    {
                        if (IsSerialized && !IsLotTracked)
                        {
                            //Only Serialized
                            LotStockParts[iStockInformationKey] = LotSerializeStatus.JustSerialize;
                        }
                        else if (!IsSerialized && IsLotTracked)
                        {
                            // Not serialized but is tracked by Lot Number
                            LotStockParts[iStockInformationKey] = LotSerializeStatus.JustLot;
                        }
                        else if (IsSerialized && IsLotTracked)
                        {
                            //SErialized and Is tracked by Lot Number
                            if (IsLotTracked)
                            {
                                LotStockParts[iStockInformationKey] = LotSerializeStatus.BothSerAndLotTracked;
                            }
                        }
                    }
                }

                //If LotStockParts is equal to 0 then the save is still the saved correctly. In adition the process should be keep going
                if (LotStockParts.Count == 0)
                {
                    // No tracked parts, so the save runs without popups.
                    result += MaterialsManagerSaveIssue();
                }
                else
                {
                    result += OpenLotStockPartPopup(LotStockParts);
                }
            }
            return result;
        }

        /// <summary>
        /// Open the LotStockTransaction Popup
        /// </summary>
        /// <param name="LotStockParts"></param>
        /// <returns></returns>
        Result OpenLotStockPartPopup(Dictionary<int, LotSerializeStatus> LotStockParts)
        {
            // Takes the first entry in the dictionary's enumeration order and removes it so it is
            // not offered again. It then opens the matching popup for that stock information key,
            // and every popup returns to MaterialsManagerReturnFromPreSaveIssue. Callers pass the
            // LotStockParts field itself, so the removal shrinks the shared queue.
            Result result = Result.Success;
            //Open the popup window
            LotSerializeStatus PartStatus = default(LotSerializeStatus);
            int InventoryKey = 0;
            foreach (var item in LotStockParts)
            {
                InventoryKey = item.Key;
                PartStatus = item.Value;
                break;
            }
            // Removing before the popup opens means the return handler sees only the parts still
            // waiting.
            LotStockParts.Remove(InventoryKey);
            switch (PartStatus)
            {
                case LotSerializeStatus.JustSerialize:
                    result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new EventDelegate(MaterialsManagerReturnFromPreSaveIssue), InventoryKey);
                    break;
                case LotSerializeStatus.JustLot:
                    result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new EventDelegate(MaterialsManagerReturnFromPreSaveIssue), InventoryKey);
                    break;
                case LotSerializeStatus.BothSerAndLotTracked:
                    result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new EventDelegate(MaterialsManagerReturnFromPreSaveIssue), InventoryKey);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Wraps the stored data for one part in a one-entry table so GetSerialAndLotNumbers can
        /// turn it into serial and lot text. A block is added 20px lower only when either text is
        /// non-empty, and numTop moves to match.
        /// </summary>
        private void DisplayTrackedParts(string sPartNo, ref int numTop)
        {
            string sSerial = string.Empty;
            string sLot = string.Empty;
            object[,] oTrackPartData = (object[,])m_htTrackedParts[sPartNo];
            Hashtable htSelected = new Hashtable();
            htSelected.Add(sPartNo, oTrackPartData);
            GetSerialAndLotNumbers(htSelected, out sSerial, out sLot);

            // If there are some serial or / and Lot numbers then setup the result
            if ((sSerial != string.Empty) || (sLot != string.Empty))
            {
                numTop = numTop + 20;
                SetupTrackedPartTemplate(sSerial, sLot, numTop);
            }
        }

        /// <summary>
        /// Return point of every serial or lot popup. It expects the popup grid in info[0] and the
        /// part number in info[1]. When rows were selected, the part's flags tell GetTrackedInfo
        /// how to read the grid, and the result is stored under the part number. Whether or not
        /// data came back, it then opens the next queued popup or, when the queue is empty, runs
        /// the save.
        /// </summary>
        public Result MaterialsManagerReturnFromPreSaveIssue(params object[] info)
        {
            Result result = Result.Success;
            IPartCatalog part = null;
            // Tracked part data is always stored against a part number (unique throughout a stock area)
            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState gsDisplay = (GridState)info[0];
                string sPartNumber = (string)info[1];
                if ((gsDisplay != null) && (gsDisplay.SelectedRows.Count > 0))
                {
                    part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    part.PartNumber = sPartNumber;
                    part.IsDeleted = 0;
                    result = part.LoadByID();

                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        bool bIsSerialized = part.IsSerialized;
                        bool bIsLotTracked = part.IsTrackedByLotNumber;

                        object[,] oData = null;
                        oData = GetTrackedInfo(gsDisplay, bIsSerialized, bIsLotTracked);
                        // Created on first use. Later returns for the same part number replace its
                        // earlier data.
                        if (m_htTrackedParts == null)
                        {
                            m_htTrackedParts = new Hashtable();
                            m_htTrackedParts.Add(sPartNumber, oData);
                        }
                        else
                        {
                            m_htTrackedParts[sPartNumber] = oData;
                        }
                    }
                }
            }


            //If LotStockParts is equal to 0 then the save is still the saved correctly. In adition the process should be keep going
            if (LotStockParts.Count == 0)
            {
                result += MaterialsManagerSaveIssue();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }
            return result;
        }

        /// <summary>
        /// Counts grid rows whose part, looked up by the given column, is serialized or
        /// lot-tracked. The count is 0 for an empty grid, and a part that fails to load or is not
        /// found is not counted.
        /// </summary>
        private Result PopupCount(GridState gs, string sPartColName, out int iPopupCount)
        {
            Result result = Result.Success;
            iPopupCount = 0;

            string sPartNumber;
            IPartCatalog oPartCatalog;
            foreach (DataRow dr in gs.Data.Table.Rows)
            {
                sPartNumber = dr[sPartColName].ToString();
                oPartCatalog = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                oPartCatalog.IsDeleted = 0;
                oPartCatalog.PartNumber = sPartNumber;
                result += oPartCatalog.LoadByID();

                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    if (oPartCatalog.IsSerialized || oPartCatalog.IsTrackedByLotNumber)
                    {
                        iPopupCount = iPopupCount + 1;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds up to two absolutely positioned lines to gbList: serial numbers at iTop, then lot
        /// numbers. The lot line moves down 24px only when a serial line was added. Example: iTop
        /// 55 puts serials at 55 and lots at 79.
        /// </summary>
        private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop)
        {
            // Get the groupbox
            GroupBox gb = (GroupBox)FindControl("gbList");

            if (gb != null)
            {
                int iCurrentTop = iTop;

                // Add the template
                // ** Add serial numbers **
                if (sSerialNumbers != string.Empty)
                {
                    TextTemplate tt = new TextTemplate();
                    tt.Width = 520;

                    // Set the spacing between each row
                    tt.Height = 28;

                    tt.Style.Add("POSITION", "absolute");
                    tt.Style.Add("TOP", iCurrentTop.ToString() + "px");
                    tt.Style.Add("LEFT", "20px");

                    // {0} and {1} take the caption label and the numbers label in the order they
                    // are added.
                    tt.Template = "{0} {1}";
                    gb.Controls.Add(tt);

                    Label lb = new Label();
                    lb.FormatType = EditBox.TextFormats.Standard;
                    lb.Text = "Serial #: ";
                    lb.CssClass = "InventoryStyleClass"; ;
                    tt.Labels.Add(lb);

                    Label lb2 = new Label();
                    lb2.FormatType = EditBox.TextFormats.Standard;
                    lb2.Text = sSerialNumbers;
                    tt.Labels.Add(lb2);

                    // Pushes the lot line below the serial line.
                    iCurrentTop = iCurrentTop + 24;
                }

                // ** Add lot numbers **
                if (sLotNumbers != string.Empty)
                {
                    TextTemplate tt = new TextTemplate();
                    tt.Width = 520;

                    // Set the spacing between each row
                    tt.Height = 28;

                    tt.Style.Add("POSITION", "absolute");
                    tt.Style.Add("TOP", iCurrentTop.ToString() + "px");
                    tt.Style.Add("LEFT", "20px");

                    tt.Template = "{0} {1}";
                    gb.Controls.Add(tt);

                    Label lb = new Label();
                    lb.FormatType = EditBox.TextFormats.Standard;
                    lb.Text = "Lot #: ";
                    lb.CssClass = "InventoryStyleClass"; ;
                    tt.Labels.Add(lb);

                    Label lb2 = new Label();
                    lb2.FormatType = EditBox.TextFormats.Standard;
                    lb2.Text = sLotNumbers;
                    tt.Labels.Add(lb2);
                }
            }
        }

        /// <summary>
        /// Closes the IssueFromReserve dialog and names PerformIssueAll as the method to run next.
        /// It is declared with new, hiding the base method.
        /// </summary>
        public new Result IssueAll()
        {
            return CloseModalView("PerformIssueAll");
        }

        /// <summary>
        /// Sets gcIssueQty of the first row whose part number matches IssuePartNumber to the
        /// quantity OnRowEdit saved. Example: 12 when 10 were available and 5 reserved. Only the
        /// first matching row changes, and the value is written into the DataView's table as text.
        /// </summary>
        public Result PerformIssueAll()
        {
            Result result = Result.Success;

            // Get the required issued quantity
            double dRequestedQty = Double.Parse(GetStateValue("RequestedIssueQty").ToString()); ;

            // Get the control
            GridState gsc = (GridState)GetControlValueContaining("gIssue");

            if (gsc != null)
            {
                // Update value for the grid
                string sCol = "gcIssueQty";
                string sPartNumberCol = "gcPartNumber";
                string sPartNumber = GetStateValue("IssuePartNumber").ToString();

                DataView dv = (DataView)gsc.DataSource;
                foreach (DataRow dr in dv.Table.Rows)
                {
                    if (dr[sPartNumberCol].ToString() == sPartNumber)
                    {
                        dr[sCol] = dRequestedQty.ToString();
                        break;
                    }
                }

                result += gsc.AcceptEdits();
                result += gsc.SynchronizeDataView("");
                result += gsc.Refresh(true);
            }

            return result;
        }

        public new Result IssueAvailable()
        {
            return CloseModalView("PerformIssueAvailable");
        }

        /// <summary>
        /// Like PerformIssueAll, but uses the available quantity saved by OnRowEdit. In the same
        /// example the row gets 10.
        /// </summary>
        public Result PerformIssueAvailable()
        {
            Result result = Result.Success;

            // Get the required issued quantity
            double dQty = double.Parse(GetStateValue("QtyAvailable").ToString()); ;

            // Get the control
            GridState gsc = (GridState)GetControlValueContaining("gIssue");

            if (gsc != null)
            {
                // Update value for the grid
                string sCol = "gcIssueQty";
                string sPartNumberCol = "gcPartNumber";
                string sPartNumber = GetStateValue("IssuePartNumber").ToString();

                DataView dv = (DataView)gsc.DataSource;
                foreach (DataRow dr in dv.Table.Rows)
                {
                    if (dr[sPartNumberCol].ToString() == sPartNumber)
                    {
                        dr[sCol] = dQty.ToString();
                        break;
                    }
                }

                result += gsc.AcceptEdits();
                result += gsc.SynchronizeDataView("");
                result += gsc.Refresh(true);
            }

            return result;
        }

        public new Result CancelTransaction()
        {
            return CloseModalView("PerformCancelTransaction");
        }

        /// <summary>
        /// Sets the first matching row's issue quantity to 0, dropping the reserve request, and
        /// then accepts and redraws the grid.
        /// </summary>
        public Result PerformCancelTransaction()
        {
            Result result = Result.Success;

            // Get the control
            GridState gsc = (GridState)GetControlValueContaining("gIssue");

            if (gsc != null)
            {
                // Update value for the grid
                string sCol = "gcIssueQty";
                string sPartNumberCol = "gcPartNumber";
                string sPartNumber = GetStateValue("IssuePartNumber").ToString();

                DataView dv = (DataView)gsc.DataSource;
                foreach (DataRow dr in dv.Table.Rows)
                {
                    if (dr[sPartNumberCol].ToString() == sPartNumber)
                    {
                        dr[sCol] = "0";
                        break;
                    }
                }

                result += gsc.AcceptEdits();
                result += gsc.SynchronizeDataView("");
                result += gsc.Refresh(true);
            }

            return result;
        }

        /// <summary>
        /// Closes the modal and calls SearchOnReturnFromAction on the Materials Manager info viewer
        /// identified by m_ParentId.
        /// </summary>
        public override Result DefaultCloseRule()
        {
            Result result = CloseModalView(m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction", null);

            return result;
        } 
    }
}
