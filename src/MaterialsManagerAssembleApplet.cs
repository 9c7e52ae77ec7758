/*
 * Runs a modal assemble page that builds kit parents from chosen stock items. The grid lists each
 * stock item's part, and for each row with a quantity the kit components are checked against
 * available stock. A pre-save pass queues every serialized or lot-tracked parent and component in
 * LotStockParts, then opens one tracking child applet per entry. Each return callback stores the
 * chosen numbers in m_htAssembleParts under parent plus part number and opens the next popup until
 * the queue is empty. The save then runs every grid row inside one SaveAssemble transaction,
 * commits or rolls back as a whole, and switches to a finish page that lists the created
 * transactions from m_Transactions. All working data survives postbacks through the Save, Retrieve
 * and CleanUp state methods.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationSetting;
using Welririx.Core.Parameter;
using Welririx.Inventory.Transactions;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using static Welririx.UI.Web.Controls.GridState;
using Welririx.UI.Web.Events;
using System.Web.UI;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    /// Holds the selection, stock area, popup results and saved transactions as fields, because
    /// each popup and page switch returns on a later request.
    /// </summary>
    public class MaterialsManagerAssembleApplet : TransactionsApplet
    {
        /// <summary>
        /// Id of the view that opened this modal; DefaultCloseRule hands it to CloseModalView so
        /// that view is returned to when the modal closes.
        /// </summary>
        protected string m_ParentId;
        /// <summary>
        /// Serves both as the CompList id under which SetDefaultValues registers the page's
        /// assemble business object and as the key that InitialLoad and the save methods use to
        /// fetch it back.
        /// </summary>
        private const string m_BO_AssembleTransaction = "AssembleTransaction";

        #region State Variable
        /// <summary>
        /// Grid rows passed in by the two-argument InitView; kept in state, while the keys the page
        /// works from are copied into _stockItems.
        /// </summary>
        protected GridRowCollection m_SelectedRows;
        protected string m_StockAreaID;
        /// <summary>
        /// One entry per saved grid row, each an ArrayList of transaction number, parent part
        /// number and quantity in that order; filled by MaterialsManagerSaveAssemble and read by
        /// the finish page.
        /// </summary>
        private ArrayList m_Transactions;
        /// <summary>
        /// Tracking numbers chosen in the popups, keyed by parent part number concatenated with the
        /// tracked part number (the parent's own entry is parent plus parent), each value an
        /// object[,]; SetupHashTableForAssemble and DisplayTrackedParts depend on that key shape.
        /// </summary>
        private Hashtable m_htAssembleParts;
        /// <summary>
        /// Stock information keys whose parts fill the entry grid in InitialLoad.
        /// </summary>
        protected List<Int32> _stockItems;
        #endregion

        protected override string PageUrl
        {
            get { return PagePath + "/MaterialsManager/Assemble.aspx"; }
        }

        protected override Result SetDefaultValues()
        {
            // Base defaults run first, then the assemble business object is added to CompList so
            // later CompList.GetByID calls find it.
            Result result = Result.Success;
            result += base.SetDefaultValues();
            CompList.Add("Welririx.Inventory.AssembleTransaction", m_BO_AssembleTransaction);
            return result;
        }

        protected override void SaveStateSettings()
        {
            // Each value is saved under its own key; RetrieveStateSettings and
            // CleanUpStateSettings use the same keys, so a new field needs an entry in all three
            // methods.
            this.SaveStateValue("mSelectedRows", m_SelectedRows);
            this.SaveStateValue("mStockAreaID", m_StockAreaID);
            this.SaveStateValue("mTransactions", m_Transactions);
            this.SaveStateValue("SV_AssembleParts", m_htAssembleParts);
            this.SaveStateValue("mParentId", m_ParentId);
            this.SaveStateValue("stockItems", _stockItems);
            this.SaveStateValue("LotStockParts", LotStockParts);
            base.SaveStateSettings();
        }

        protected override Result RetrieveStateSettings()
        {
            // The casts assume the types that SaveStateSettings stored, so changing a field's type
            // means changing both places.
            m_SelectedRows = (GridRowCollection)GetStateValue("mSelectedRows");
            m_StockAreaID = (string)GetStateValue("mStockAreaID");
            m_Transactions = (ArrayList)GetStateValue("mTransactions");
            m_htAssembleParts = (Hashtable)GetStateValue("SV_AssembleParts");
            m_ParentId = (string)GetStateValue("mParentId");
            _stockItems = (List<Int32>)GetStateValue("stockItems");
            LotStockParts = GetStateValue<Dictionary<Int32, PartInfo>>("LotStockParts");
            return base.RetrieveStateSettings();
        }

        protected override void CleanUpStateSettings()
        {
            // Removes the same keys that SaveStateSettings writes, after the base cleanup.
            base.CleanUpStateSettings();
            this.ClearStateValue("mStockAreaID");
            this.ClearStateValue("mSelectedRows");
            this.ClearStateValue("mTransactions");
            this.ClearStateValue("SV_AssembleParts");
            this.ClearStateValue("mParentId");
            this.ClearStateValue("stockItems");
            this.ClearStateValue("LotStockParts");
        }

        #region Public
        /// <summary>
        /// Overload for callers that need the modal to return to a parent view; it sets m_ParentId
        /// and then delegates to the two-argument version.
        /// </summary>
        public Result InitView(GridRowCollection selectedRows, String sStockAreaID, string ParentId)
        {
            m_ParentId = ParentId;
            return InitView(selectedRows, sStockAreaID);
        }
        /// <summary>
        /// Opens the 1000 by 636 modal, then stores the stock area and the gcKey cell of each
        /// selected row as an int, which InitialLoad uses to build the grid.
        /// </summary>
        public Result InitView(GridRowCollection selectedRows, String sStockAreaID)
        {
            Result result = Result.Success;

            result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));

            m_SelectedRows = selectedRows;
            m_StockAreaID = sStockAreaID;
            // For example, selected rows whose gcKey cells hold 12 and 40 give _stockItems [12,
            // 40].
            _stockItems = selectedRows.ConvertAll(row => Converter.CastToInt(row.Cells["gcKey"].Value));

            return result;
        }


        /// <summary>
        /// Variant that takes stock information keys directly instead of grid rows; here the fields
        /// are set before the modal is opened.
        /// </summary>
        public Result InitView(List<Int32> stockItems, String stockAreaName, string ParentId)
        {
            Result result = Result.Success;

            m_ParentId = ParentId;
            m_StockAreaID = stockAreaName;
            _stockItems = stockItems;
            result += OpenModalWindow(PageUrl, 1000, 636, base.LoadLocalString("WindowTitle"));

            return result;
        }

        /// <summary>
        /// Builds one of two layouts from the current view: the finish page lists each saved
        /// transaction with its tracked numbers, any other view gets the entry grid built from
        /// _stockItems with quantities of zero.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            string strTemplate = "";
            result += base.InitialLoad();
            // The branch depends on the view page name, so the finish page set by
            // MaterialsManagerSaveAssemble must keep FinishTransaction in its path.
            if (base.Page.ViewPage.Contains("FinishTransaction"))
            {
                GroupBox gbList;

                gbList = (GroupBox)FindControl("gbList");
                Label lblCount = (Label)FindControl("lblCount");
                lblCount.Text = m_Transactions.Count.ToString();

                if ((m_Transactions != null) && (gbList != null))
                {
                    // iTop is the pixel top of the next entry and advances 45 per transaction;
                    // DisplayTrackedParts adds 20 more when it draws tracking lines. For example,
                    // the first entry sits at 35, its tracking block at 55 and the next entry at
                    // 100; without tracking the next entry is at 80.
                    int iTop = 35;
                    for (int i = 0; i < m_Transactions.Count; i++)
                    {
                        ArrayList alRow = (ArrayList)m_Transactions[i];
                        TextTemplate tt = new TextTemplate();
                        // Control IDs are built from iTop, which grows on every pass, so each
                        // generated template and label gets a distinct ID.
                        tt.ID = "tt" + iTop.ToString();
                        // alRow[2] is the quantity and alRow[1] the parent part number, in the
                        // order MaterialsManagerSaveAssemble adds them; the template's placeholder
                        // is filled by the label added below.
                        result += LoadLocalString(ref strTemplate, "AssembleTransaction", "{0}",
                            alRow[2].ToString(), alRow[1].ToString());

                        tt.Template = strTemplate;

                        tt.Style.Add("POSITION", "absolute");
                        tt.Style.Add("LEFT", "20px");
                        tt.AllowInternalLineBreak = false;
                        string sTop = iTop.ToString() + "px";
                        tt.Style.Add("TOP", sTop);
                        tt.Width = 600;

                        //Setup  Label
                        Label lbl = new Label();
                        lbl.ID = "lbl" + iTop.ToString();
                        // alRow[0] is the transaction number; the label names
                        // OpenAssembleInfoviewer as its info viewer handler, which reads this
                        // value back to open the transaction.
                        lbl.Text = alRow[0].ToString();
                        lbl.InfoViewer = "OpenAssembleInfoviewer";
                        tt.Labels.Add(lbl);
                        gbList.Controls.Add(tt);

                        // Check to see is there is tracked part 
                        if (m_htAssembleParts != null)
                        {
                            // iTop is passed by reference so any tracking lines push the next
                            // transaction down.
                            DisplayTrackedParts(alRow[1].ToString(), ref iTop);
                        }

                        iTop += 45;
                    } // end of for loop
                }  // end of if (m_Transactions != null)
            } // end of if (base.Page.ViewPage.Contains("FinishTransaction"))
            else
            {
                // In entry mode the stock area is set on the page's business object, because both
                // save passes read the stock area from that object.
                IAssembleTransaction transaction = (IAssembleTransaction)CompList.GetByID(m_BO_AssembleTransaction);
                transaction.StockArea.StockArea = m_StockAreaID;

                EditBox ebDate = (EditBox)FindControl("ebDate");
                if (ebDate != null)
                {
                    ebDate.Value = ServerApplication.GetDateNow();
                }

                Grid gridAssemble = (Grid)FindControl("gAssemble");
                // Column names must match the names the save passes read back from gs.Data.Table
                // (gcPartNumber, gcQty, gcLocation), so renaming one breaks the save.
                System.Data.DataTable da = new System.Data.DataTable();

                da.Columns.Add("gcPartNumber", typeof(string));
                da.Columns.Add("gcQty", typeof(double));
                da.Columns.Add("gcUOS", typeof(string));
                da.Columns.Add("gcDescription", typeof(string));
                da.Columns.Add("gcKey", typeof(Int32));
                da.Columns.Add("gcLocation", typeof(string));

                // gcKey holds a row counter starting at 1, not the stock key. Items that fail to
                // load are skipped without using a number, so the counter stays consecutive; for
                // example, keys [12, 40, 77] with 40 missing give rows keyed 1 and 2.
                Int32 i = 1;

                // One component is reused: each key is loaded in turn and its values are copied
                // into a new row before the next load overwrites them.
                var stockInfo = base.NewComponent<IStockInformation>();
                foreach (var item in _stockItems)
                {
                    stockInfo.StockInformationKey = item;
                    Result loaded = stockInfo.LoadByKey();
                    // Every load result is merged into result, including those for rows that are
                    // skipped.
                    result += loaded;
                    if (loaded.IsSuccess && !loaded.IsNoDataFound)
                    {
                        da.Rows.Add(stockInfo.Part.PartNumber,
                        0,
                        stockInfo.Part.StockUnitOfMeasure.Code,
                        stockInfo.Part.Description,
                        i,
                        stockInfo.StockLocation.LocationName);
                        // The counter only advances when a row was actually added.
                        ++i;
                    }
                }


                if (gridAssemble != null)
                {
                    result += gridAssemble.AddData(da);
                }
            }
            return result;
        }

        /// <summary>
        /// Saves one assemble per grid row inside a single SaveAssemble transaction, commits and
        /// moves to the finish page when every row succeeds, otherwise rolls back everything and
        /// shows a message for the result code. Unlike the pre-save pass, rows are not filtered by
        /// quantity here.
        /// </summary>
        public Result MaterialsManagerSaveAssemble()
        {
            Result result = Result.Success;
            bool errorFound = false;
            // A failed page validation does not stop the loop; it only forces the rollback at the
            // end.
            errorFound = !ValidatePageControls();

            GridState gs = (GridState)GetControlValueContaining("gAssemble");
            IAssembleTransaction transaction = (IAssembleTransaction)CompList.GetByID(m_BO_AssembleTransaction);
            // A separate component does the saving, while the page-bound object only supplies the
            // shared stock area, comments and date.
            IAssembleTransaction transactionToSave = (IAssembleTransaction)NewComponent("Welririx.Inventory.AssembleTransaction");

            // Emptied on every save attempt so the finish page lists only the rows from this run.
            if (m_Transactions == null)
            {
                m_Transactions = new ArrayList();
            }
            else
            {
                m_Transactions.Clear();
            }

            // The transaction is opened once, before the loop, so all rows share one commit or
            // rollback.
            transactionToSave.BeginTransaction("SaveAssemble");

            foreach (DataRow row in gs.Data.Table.Rows)
            {
                ArrayList newRow = new ArrayList();
                // The same component is reused for every row and is cleared before each row's
                // values are set.
                result += transactionToSave.Clear();

                string sParentPartNumber = row["gcPartNumber"].ToString();
                string sLocationName = row["gcLocation"].ToString();
                double dblQtyOfParent = Converter.CastToDouble(row["gcQty"]);
                transactionToSave.Quantity = dblQtyOfParent;


                // The header values come from the page-bound object, and the saving user is taken
                // from CurrentUser.
                transactionToSave.StockArea = transaction.StockArea;
                transactionToSave.Comments = transaction.Comments;
                transactionToSave.TransactionDateTime = transaction.TransactionDateTime;
                transactionToSave.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;

                // Each lookup follows the same pattern: clear IsDeleted, set the identifying
                // fields, then LoadByID. The stock information load comes last, after its area,
                // location and part are set.
                transactionToSave.StockArea.IsDeleted = 0;
                result += transactionToSave.StockArea.LoadByID();

                transactionToSave.StockInformation.StockArea = transactionToSave.StockArea;

                transactionToSave.StockInformation.StockLocation.IsDeleted = 0;
                transactionToSave.StockInformation.StockLocation.StockArea = transactionToSave.StockArea;
                transactionToSave.StockInformation.StockLocation.LocationName =
                    sLocationName;
                result += transactionToSave.StockInformation.StockLocation.LoadByID();

                transactionToSave.StockInformation.Part.IsDeleted = 0;
                transactionToSave.StockInformation.Part.PartNumber = sParentPartNumber;
                result += transactionToSave.StockInformation.Part.LoadByID();

                transactionToSave.StockInformation.IsDeleted = 0;
                result += transactionToSave.StockInformation.LoadByID();
                // GetKitInformation returns, per component part number, the stock rows to draw
                // from and the quantity needed for this row's parent quantity; a shortage comes
                // back as code 997.
                Hashtable htKitStockInfo, htKitPartQty;

                // Get the Kit parts information
                result += GetKitInformation(dblQtyOfParent, sParentPartNumber, m_StockAreaID,
                    out htKitStockInfo, out htKitPartQty);

                // No problem getting the info
                if (result.IsSuccess)
                {
                    try
                    {
                        // Tracking numbers from the popups are attached only when this parent or
                        // one of its components has an entry, and OverrideSerial is set only in
                        // that case.
                        Hashtable htForBO = SetupHashTableForAssemble(sParentPartNumber, htKitStockInfo);

                        if (htForBO.Count > 0)
                        {
                            transactionToSave.SetAssembleTrackedParts(htForBO);
                            transactionToSave.OverrideSerial = true;
                        }

                        transactionToSave.ProcessCollectionsRecursively = true;
                        // The assemble result replaces result rather than being added to it.
                        result = transactionToSave.AddAssemble(htKitStockInfo, htKitPartQty);
                        if (result.IsSuccess)
                        {
                            // This order of transaction number, part and quantity is what
                            // InitialLoad reads on the finish page.
                            newRow.Add(transactionToSave.TransactionNumber);
                            newRow.Add(transactionToSave.StockInformation.Part.PartNumber);
                            newRow.Add(transactionToSave.Quantity);
                            m_Transactions.Add(newRow);
                        }
                        else
                        {
                            errorFound = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception is shown in an error box and marks the run as failed; the
                        // loop continues with the next row and the whole transaction is rolled
                        // back afterwards.
                        OpenErrorBox(ex);
                        errorFound = true;
                    }
                }
            }

            // A single commit covers every row, so one bad row rolls back all of them.
            if (result.IsSuccess && !errorFound)
            {
                result += transactionToSave.CommitTransaction("SaveAssemble");
                result += SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");
            }
            else
            {
                result += transactionToSave.RollBackTransaction("SaveAssemble");
                // Known result codes from the kit checks and the business object are each mapped
                // to a localized message box; the last two codes show the business object's own
                // description instead.
                if (result.Code == 999)
                {
                    result = OpenMessageBox(LoadLocalString("NotKitPart"));
                }
                if (result.Code == 998)
                {
                    result = OpenMessageBox(LoadLocalString("InvalidAssembleQuantity"));
                }
                if (result.Code == 997)
                {
                    result = OpenMessageBox(LoadLocalString("NotEnoughPartsToAssemble"));
                }
                if (result.Code == 1254996)
                {
                    result = OpenMessageBox(LoadLocalString("QuantitiesNotMatch",typeof(Welririx.Inventory.Transactions.TransactionsApplet)));
                }
                if (result.Code == 1254994)
                {
                    result = OpenMessageBox(LoadLocalString("TrackedPartsRequired", typeof(Welririx.Inventory.Transactions.TransactionsApplet)));
                }
                if (result.Code == 1254990)
                {
                    result = OpenMessageBox(result.Description);
                }
                if (result.Code == 1254995)
                {
                    result = OpenMessageBox(result.Description);
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the parent part's kit definition and, for each component, the stock rows in this
        /// area and the quantity needed, which is NumberOfKits times the per-kit quantity. For
        /// example, 3 kits of a component used twice per kit need 6; if the chosen stock rows offer
        /// only 5 available, a 997 error is added, but the component's table is still stored.
        /// </summary>
        public Result GetKitInformation(double NumberOfKits, string PartNo, string StkArea, out Hashtable oKitStockInfo, out Hashtable oKitPartQty)
        {
            Result result = Result.Success;

            // Both tables are created before any check, so callers get empty tables rather than
            // null when the part number is empty or the part does not load.
            oKitStockInfo = new Hashtable();
            oKitPartQty = new Hashtable();

            int keyStockArea = 0;
            // A failed stock-area lookup shows an error box but does not return.
            result = GetStockAreaKey(StkArea, out keyStockArea);
            if (result.HasFailed)
            {
                OpenErrorBox(result);
            }

            if ((PartNo != null) && (PartNo.Length > 0))
            {
                IPartCatalog part = (IPartCatalog)ServerApplication.NewComponent("Welririx.Inventory.PartCatalog", null, CurrentUser);
                if (part != null)
                {
                    part.IsDeleted = 0;
                    part.PartNumber = PartNo;
                    result += part.LoadByID();

                    if (result.IsSuccess)
                    {
                        foreach (IKitPart kitPart in part.KitParts)
                        {
                            // Get Kit Stock Information
                            if (result.IsSuccess)
                            {

                                IStockInformationCollection stkInfoColl = (IStockInformationCollection)ServerApplication.NewComponent("Welririx.Inventory.StockInformationCollection", null, CurrentUser);
                                if (stkInfoColl != null)
                                {
                                    double dblQtyNeeded = 0;
                                    DataTable dtKitInfo = null;
                                    // Stock rows for the component's part key in the stock area
                                    // key resolved above.
                                    dtKitInfo = stkInfoColl.GetStockInformation(kitPart.Kit.PartKey, keyStockArea);

                                    if (oKitPartQty != null)
                                    {
                                        dblQtyNeeded = NumberOfKits * kitPart.Quantity;
                                        oKitPartQty.Add(kitPart.Kit.PartNumber, dblQtyNeeded);
                                    }

                                    if (oKitStockInfo != null)
                                    {
                                        DataTable dtKitStockInfo = null;

                                        // DetermineStockInfo derives, from all the rows and the
                                        // needed quantity, the table stored for this component;
                                        // the AvailableQty values of that table are summed and
                                        // compared with the need.
                                        result += DetermineStockInfo(dtKitInfo, dblQtyNeeded, out dtKitStockInfo);

                                        double dblAvailableQty = 0;
                                        foreach (DataRow row in dtKitStockInfo.Rows)
                                        {
                                            dblAvailableQty += Converter.CastToDouble(row["AvailableQty"]);
                                        }

                                        if (dblAvailableQty < dblQtyNeeded)
                                        {
                                            result += new Result(997, ResultSeverity.ERROR,
                                                LoadLocalString("NotEnoughPartsToAssemble"));
                                        }

                                        // Keyed by component part number; the pre-save pass reads
                                        // the first cell of this table's first row as the
                                        // component's stock information key.
                                        oKitStockInfo.Add(kitPart.Kit.PartNumber, dtKitStockInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// After a row edit, synchronizes the grid state's data view and refreshes it, so the save
        /// passes read current quantities from gs.Data.Table.
        /// </summary>
        public Result OnRowEdit()
        {
            Result result = Result.Success;
            GridState gs = (GridState)GetControlValueContaining("gAssemble");
            result += gs.SynchronizeDataView();
            result += gs.Refresh(true);
            return result;
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Handler named by each finish-page label; the value of the control that raised the event
        /// is the transaction number, which is passed to the info viewer child applet.
        /// </summary>
        public Result OpenAssembleInfoviewer()
        {
            Result result = Result.Success;
            string sTransactionNumber = GetControlValueContaining(VContext.SourceID).ToString();
            if (sTransactionNumber != null)
            {
                result += CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, sTransactionNumber);
            }
            return result;
        }

        /// <summary>
        /// Entry point of the save. For each row with a positive quantity it checks kit stock and
        /// queues every serialized or lot-tracked component, and the parent itself, in
        /// LotStockParts. It then saves right away when nothing was queued, or starts the popup
        /// chain whose last callback runs the save.
        /// </summary>
        public Result MaterialsManagerPreSaveAssemble()
        {
            Result result = Result.Success;
            string sParentPartNumber;
            string sLocationName;
            double dblQtyOfParent;
            IAssembleTransaction transaction = (IAssembleTransaction)CompList.GetByID(m_BO_AssembleTransaction);
            IAssembleTransaction transactionToSave = (IAssembleTransaction)NewComponent("Welririx.Inventory.AssembleTransaction");

            GridState gs = (GridState)GetControlValueContaining("gAssemble");

            // A fresh queue is created on each run; its keys come from iCount, which starts at 1
            // and rises by one per entry across all rows.
            LotStockParts = new Dictionary<Int32, PartInfo>();

            bool bIsSerialized = false;
            bool bIsTrackedByLotNumber = false;
            Int32 iStockInfoKey = 1;
            Int32 iPartKey = 1;
            Int32 iCount = 1;

            // Earlier popup selections are discarded, so each save attempt starts with no tracking
            // numbers.
            ClearAssembleParts();

            foreach (DataRow row in gs.Data.Table.Rows)
            {
                transactionToSave.Clear();

                sParentPartNumber = row["gcPartNumber"].ToString();
                sLocationName = row["gcLocation"].ToString();
                dblQtyOfParent = Converter.CastToDouble(row["gcQty"]);

                // Rows left at zero are skipped here and add no popups, although
                // MaterialsManagerSaveAssemble still iterates over them.
                if (dblQtyOfParent > 0)
                {
                    transactionToSave.StockArea.StockArea = transaction.StockArea.StockArea;
                    transactionToSave.StockArea.IsDeleted = 0;
                    result += transactionToSave.StockArea.LoadByID();

                    transactionToSave.StockInformation.StockArea = transactionToSave.StockArea;

                    transactionToSave.StockInformation.StockLocation.IsDeleted = 0;
                    transactionToSave.StockInformation.StockLocation.StockArea = transactionToSave.StockArea;
                    transactionToSave.StockInformation.StockLocation.LocationName =
                        sLocationName;
                    result += transactionToSave.StockInformation.StockLocation.LoadByID();

                    transactionToSave.StockInformation.Part.IsDeleted = 0;
                    transactionToSave.StockInformation.Part.PartNumber = sParentPartNumber;
                    result += transactionToSave.StockInformation.Part.LoadByID();

                    transactionToSave.StockInformation.IsDeleted = 0;
                    result += transactionToSave.StockInformation.LoadByID();

                    Hashtable htKitStockInfo, htKitPartQty;
                    result += GetKitInformation(dblQtyOfParent, sParentPartNumber, m_StockAreaID, out htKitStockInfo, out htKitPartQty);
                    if (result.IsSuccess)
                    {
                        IDictionaryEnumerator enumerator = htKitStockInfo.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            // sKey is the component part number and dt the stock rows chosen for
                            // it; the first cell of its first row is taken as the component's
                            // stock information key.
                            string sKey = (string)enumerator.Key;
                            DataTable dt = (DataTable)enumerator.Value;
                            iStockInfoKey = Converter.CastToInt(dt.Rows[0][0]);

                            IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                            part.IsDeleted = 0;
                            part.PartNumber = sKey;
                            result = part.LoadByID();

                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                bIsSerialized = part.IsSerialized;
                                bIsTrackedByLotNumber = part.IsTrackedByLotNumber;
                                // Exactly one status is chosen: serialized only, lot only, or
                                // both. Component entries use the three-argument PartInfo, while
                                // the parent entry below also passes the row quantity and part
                                // key; OpenLotStockPartPopup opens the receipt popup when Quantity
                                // is positive and the issue popup otherwise.
                                if (bIsSerialized || bIsTrackedByLotNumber)
                                {
                                    if (bIsSerialized && !bIsTrackedByLotNumber)
                                    {
                                        LotStockParts.Add(iCount++, new PartInfo(LotSerializeStatus.Serialized, iStockInfoKey, sParentPartNumber));
                                    }
                                    else if (!bIsSerialized && bIsTrackedByLotNumber)
                                    {
                                        LotStockParts.Add(iCount++, new PartInfo(LotSerializeStatus.Lot, iStockInfoKey, sParentPartNumber));
                                    }
                                    else if (bIsSerialized)
                                    {
                                        if (bIsTrackedByLotNumber)
                                            LotStockParts.Add(iCount++, new PartInfo(LotSerializeStatus.SerializedLot, iStockInfoKey, sParentPartNumber));
                                    }
                                }
                            }
                        }  // end while (enumerator.MoveNext())

                        // After the components, the parent part itself is checked, using the stock
                        // information and part keys loaded on transactionToSave.
                        bIsSerialized = transactionToSave.StockInformation.Part.IsSerialized;
                        bIsTrackedByLotNumber = transactionToSave.StockInformation.Part.IsTrackedByLotNumber;
                        iStockInfoKey = transactionToSave.StockInformation.StockInformationKey;
                        iPartKey = transactionToSave.StockInformation.Part.PartKey;
                        if (bIsSerialized || bIsTrackedByLotNumber)
                        {
                            if (bIsSerialized && !bIsTrackedByLotNumber)
                            {
                                LotStockParts.Add(iCount++, new PartInfo(LotSerializeStatus.Serialized, iStockInfoKey,
                                    sParentPartNumber, dblQtyOfParent, iPartKey));
                            }
                            else if (!bIsSerialized && bIsTrackedByLotNumber)
                            {
                                LotStockParts.Add(iCount++, new PartInfo(LotSerializeStatus.Lot, iStockInfoKey,
                                    sParentPartNumber, dblQtyOfParent, iPartKey));
                            }
                            else if (bIsSerialized)
                            {
                                if (bIsTrackedByLotNumber)
                                    LotStockParts.Add(iCount++, new PartInfo(LotSerializeStatus.SerializedLot, iStockInfoKey,
                                    sParentPartNumber, dblQtyOfParent, iPartKey));
                            }
                        }
                    } // end if (result.IsSuccess)
                    else if (result.Code == 997)
                    {
                        // A shortage shows a message for this row, and the loop goes on to check
                        // the remaining rows.
                        result += OpenMessageBox(LoadLocalString("NotEnoughPartsToAssemble"));
                    }
                } // end if (dblQtyOfParent > 0)
            } // end foreach (DataRow row in gs.Data.Table.Rows)

            // With nothing queued the save runs at once; otherwise the first popup opens and the
            // save happens from the callback of the last popup.
            if (result.IsSuccess)
            {
                if (LotStockParts.Count == 0)
                {
                    result += MaterialsManagerSaveAssemble();
                }
                else
                {
                    result += OpenLotStockPartPopup(LotStockParts);
                }
            }

            // A remaining shortage code is turned into success, because its message was already
            // shown inside the loop.
            if (result.Code == 997)
            {
                result = Result.Success;
            }

            return result;
        }

        /// <summary>
        /// Queue of tracked parts still waiting for a popup; kept in state because each popup
        /// returns on a later request, and it shrinks by one entry per popup.
        /// </summary>
        Dictionary<Int32, PartInfo> LotStockParts = new Dictionary<Int32, PartInfo>();

        /// <summary>
        /// Takes the first entry in enumeration order, removes it, and opens the child applet that
        /// matches its status: the receipt variant with quantity and part key when Quantity is
        /// positive, otherwise the issue variant with the stock information key. Each variant
        /// returns to the matching callback, which stores the selection and calls this method again
        /// until the queue is empty.
        /// </summary>
        private Result OpenLotStockPartPopup(Dictionary<Int32, PartInfo> LotStockParts)
        {
            Result result = Result.Success;
            // Fallback used only if the dictionary is empty: status None matches no case, so no
            // popup opens, and removing key 0 from an empty dictionary has no effect.
            PartInfo info = new PartInfo(LotSerializeStatus.None, 0d, 1);
            int Key = 0;

            foreach (var item in LotStockParts)
            {
                Key = item.Key;
                info = item.Value;
                break;
            }

            LotStockParts.Remove(Key);


            switch (info.PartStatus)
            {
                case LotSerializeStatus.Serialized:
                    if (info.Quantity > 0)
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet",
                            MatMgrReturnFromPreSaveAssembleForReceipt, info.Quantity, info.PartKey,
                            0, info.PartNumber);
                    else
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet",
                            MatMgrReturnFromPreSaveAssembleForIssue, info.StockInfoKey, 0,
                            info.PartNumber);
                    break;
                case LotSerializeStatus.Lot:
                    if (info.Quantity > 0)
                        result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet",
                            MatMgrReturnFromPreSaveAssembleForReceipt, info.Quantity, info.PartKey,
                            0, info.PartNumber);
                    else
                        result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet",
                            MatMgrReturnFromPreSaveAssembleForIssue, info.StockInfoKey, 0,
                            info.PartNumber);
                    break;
                case LotSerializeStatus.SerializedLot:
                    if (info.Quantity > 0)
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet",
                            MatMgrReturnFromPreSaveAssembleForReceipt, info.Quantity, info.PartKey,
                            0, info.PartNumber);
                    else
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet",
                            MatMgrReturnFromPreSaveAssembleForIssue, info.StockInfoKey, 0, info.PartNumber);
                    break;
            }

            return result;
        }


        /// <summary>
        /// Return path from the receipt popups: info carries a session key, the part number, an
        /// index and the parent part number. The entered numbers are read from the database session
        /// as an object[,] and stored under parent plus part. When info does not start with a
        /// string nothing is stored, but the chain still continues.
        /// </summary>
        public Result MatMgrReturnFromPreSaveAssembleForReceipt(params object[] info)
        {
            Result result = Result.Success;

            if (info != null && info.Length > 0 && info[0] is String)
            {
                string hashSessionKey = (string)info[0];
                string sPartNumber = (string)info[1];
                int iIndex = (int)info[2];
                string sParentPartNumber = (string)info[3];

                object objSerialNumber = SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, hashSessionKey);

                if (objSerialNumber != null)
                {
                    object[,] arrSerialNumber = (object[,])objSerialNumber;

                    if (m_htAssembleParts == null)
                    {
                        m_htAssembleParts = new Hashtable();
                        m_htAssembleParts.Add(sParentPartNumber + sPartNumber, arrSerialNumber);
                    }
                    else
                    {
                        m_htAssembleParts.Add(sParentPartNumber + sPartNumber, arrSerialNumber);
                    }
                }
            }

            // With the queue empty the save runs; otherwise the next popup opens.
            if (LotStockParts.Count == 0)
            {
                result += MaterialsManagerSaveAssemble();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }

            return result;
        }

        /// <summary>
        /// Return path from the issue popups: info[0] is the popup's grid state, followed by the
        /// part number, an index and the parent part number. When rows are selected, the part's
        /// serial and lot flags are loaded and GetTrackedInfo turns the selection into the
        /// object[,] stored under parent plus part.
        /// </summary>
        public Result MatMgrReturnFromPreSaveAssembleForIssue(params object[] info)
        {
            Result result = Result.Success;

            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState gsSerialNumber = (GridState)info[0];
                string sPartNumber = (string)info[1];
                int iIndex = (int)info[2];
                string sParentPartNumber = (string)info[3];

                if (gsSerialNumber != null && gsSerialNumber.SelectedRows.Count > 0)
                {
                    object[,] arrSerialNumber = null;
                    IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    part.IsDeleted = 0;
                    part.PartNumber = sPartNumber;
                    part.LoadByID();
                    bool bIsSerialized = part.IsSerialized;
                    bool bIsTrackedByLotNumber = part.IsTrackedByLotNumber;
                    // The part's flags tell GetTrackedInfo which tracking values to take from the
                    // selected rows.
                    arrSerialNumber = GetTrackedInfo(gsSerialNumber, bIsSerialized, bIsTrackedByLotNumber);
                    if (m_htAssembleParts == null)
                    {
                        m_htAssembleParts = new Hashtable();
                        m_htAssembleParts.Add(sParentPartNumber + sPartNumber, arrSerialNumber);
                    }
                    else
                    {
                        m_htAssembleParts.Add(sParentPartNumber + sPartNumber, arrSerialNumber);
                    }
                }
            }

            // As in the receipt callback, the chain continues whether or not anything was stored.
            if (LotStockParts.Count == 0)
            {
                result += MaterialsManagerSaveAssemble();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }

            return result;
        }

        private void ClearAssembleParts()
        {
            if (m_htAssembleParts != null)
            {
                m_htAssembleParts.Clear();
            }
        }

        /// <summary>
        /// Builds the tracking table handed to the business object for one grid row. For each
        /// component in oKitStockInfo, and then for the parent itself, it looks up parent plus part
        /// in m_htAssembleParts and copies any hit under the bare part number; for example, parent
        /// P with component C turns keys PC and PP into C and P.
        /// </summary>
        private Hashtable SetupHashTableForAssemble(string sAssemblePart, Hashtable oKitStockInfo)
        {
            Hashtable htForBO = new Hashtable();

            object[,] arySerials = null;

            if (m_htAssembleParts != null)
            {
                string key = String.Empty;

                IDictionaryEnumerator enumerator = oKitStockInfo.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    string sKey = (string)enumerator.Key;
                    key = sAssemblePart + sKey;

                    if (m_htAssembleParts.Contains(key))
                    {
                        arySerials = (object[,])m_htAssembleParts[key];
                        htForBO.Add(sKey, arySerials);
                    }
                }
                key = sAssemblePart + sAssemblePart;
                if (m_htAssembleParts.Contains(key))
                {
                    arySerials = (object[,])m_htAssembleParts[key];
                    htForBO.Add(sAssemblePart, arySerials);
                }
            }
            return htForBO;
        }

        /// <summary>
        /// Counts the tracking popups the grid would need, one for each tracked parent and one for
        /// each tracked component, using the same kit lookup as the save passes; rows are not
        /// filtered by quantity here.
        /// </summary>
        private Result PopupCount(GridState gs, out int iPopupCount)
        {
            Result result = Result.Success;
            iPopupCount = 0;

            bool bIsSerialized = false;
            bool bIsTrackedByLotNumber = false;

            foreach (DataRow row in gs.Data.Table.Rows)
            {
                string sPartNumber = row["gcPartNumber"].ToString();
                double dblQtyOfParent = Converter.CastToDouble(row["gcQty"]);

                Hashtable htKitStockInfo = null;
                Hashtable htKitPartQty = null;

                result += GetKitInformation(dblQtyOfParent, sPartNumber, m_StockAreaID, out htKitStockInfo, out htKitPartQty);

                IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                part.IsDeleted = 0;
                part.PartNumber = sPartNumber;
                result += part.LoadByID();
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    if (part.IsSerialized || part.IsTrackedByLotNumber)
                        iPopupCount++;

                    // Each key of the kit table is a component part number, so every component is
                    // loaded to read its tracking flags.
                    IDictionaryEnumerator enumerator = htKitStockInfo.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        sPartNumber = (string)enumerator.Key;

                        IPartCatalog partKitSerial = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                        partKitSerial.IsDeleted = 0;
                        partKitSerial.PartNumber = sPartNumber;
                        result = partKitSerial.LoadByID();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            bIsSerialized = partKitSerial.IsSerialized;
                            bIsTrackedByLotNumber = partKitSerial.IsTrackedByLotNumber;
                            if (bIsSerialized || bIsTrackedByLotNumber)
                                iPopupCount++;
                        }

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Collects each m_htAssembleParts entry whose key starts with this parent part number and
        /// strips that prefix to get the tracked part number. If GetSerialAndLotNumbers yields any
        /// serial or lot text, it moves down 20 px and adds the tracking lines, so numTop changes
        /// only in that case.
        /// </summary>
        private void DisplayTrackedParts(string sAssemblePart, ref int numTop)
        {
            string sSerialNumbers = string.Empty;
            string sLotNumbers = string.Empty;
            Hashtable sSerials = new Hashtable();

            IDictionaryEnumerator enumerator = m_htAssembleParts.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = (string)enumerator.Key;
                if (key.StartsWith(sAssemblePart))
                {
                    object[,] arySerials = (object[,])m_htAssembleParts[key];
                    string sMy_Key = key.Substring(sAssemblePart.Length).Trim();

                    sSerials.Add(sMy_Key, arySerials);
                }
            }

            GetSerialAndLotNumbers(sSerials, out sSerialNumbers, out sLotNumbers);
            if (sSerialNumbers != string.Empty || sLotNumbers != string.Empty)
            {
                numTop = numTop + 20;
                SetupTrackedPartTemplate(sSerialNumbers, sLotNumbers, numTop);
            }
        }


        /// <summary>
        /// Adds up to two absolutely positioned lines to gbList: the serial numbers at iTop, and
        /// the lot numbers 24 px lower when a serial line was drawn, otherwise also at iTop.
        /// </summary>
        private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop)
        {
            GroupBox gbList = (GroupBox)FindControl("gbList");

            if (gbList != null)
            {
                int numTop = iTop;
                if (sSerialNumbers != string.Empty)
                {
                    TextTemplate tt = new TextTemplate();
                    tt.Width = 520;
                    tt.Height = 28;
                    tt.Style.Add("POSITION", "absolute");
                    tt.Style.Add("TOP", numTop.ToString() + "px");
                    tt.Style.Add("LEFT", "20px");
                    // {0} and {1} are filled by the two labels in the order they are added,
                    // caption first and then the numbers.
                    tt.Template = "{0} {1}";
                    gbList.Controls.Add(tt);

                    Label lbl = new Label();
                    lbl.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.String;
                    lbl.Text = "Serial #: ";
                    lbl.CssClass = "InventoryStyleClass";
                    tt.Labels.Add(lbl);

                    Label lblSerial = new Label();
                    lblSerial.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.String;
                    lblSerial.Text = sSerialNumbers;
                    tt.Labels.Add(lblSerial);
                    numTop += 24;
                }

                if (sLotNumbers != string.Empty)
                {
                    TextTemplate tt = new TextTemplate();
                    tt.Width = 520;
                    tt.Height = 28;
                    tt.Style.Add("POSITION", "absolute");
                    tt.Style.Add("TOP", numTop.ToString() + "px");
                    tt.Style.Add("LEFT", "20px");
                    tt.Template = "{0} {1}";
                    gbList.Controls.Add(tt);

                    Label lbl = new Label();
                    lbl.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.String;
                    lbl.Text = "Lot #: ";
                    lbl.CssClass = "InventoryStyleClass";
                    tt.Labels.Add(lbl);

                    Label lblLot = new Label();
                    lblLot.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.String;
                    lblLot.Text = sLotNumbers;
                    tt.Labels.Add(lblLot);
                }
            }
        }
        #endregion
		
		/// <summary>
		/// Closing the modal returns to the view identified by m_ParentId and names
		/// SearchOnReturnFromAction as the handler on the materials manager info viewer applet.
		/// </summary>
		public override Result DefaultCloseRule()
        {            
            Result result = CloseModalView(m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction", null);
            return result;
        }
    }
}
