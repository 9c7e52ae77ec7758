/*
 * Runs a receipt against a purchase order from inside a modal window. The window first loads the
 * order's outstanding deliveries into the gPOReceipt grid, one row per delivery, and checks each
 * cost or location edit as it is made. On save, MaterialsManagerSavePrePOReceipt queues every
 * serialized or lot-tracked row in LotStockParts and opens one tracking popup per queued row. Each
 * popup returns to MaterialsManagerReturnFromSavePOReceipt, which keeps the captured data in
 * m_htTrackedParts and opens the next popup, or calls MaterialsManagerSavePOReceipt once the queue
 * is empty. That method adds one receipt per grid row inside a single database transaction,
 * records each result in m_Transactions and switches to the FinishTransaction page, where
 * InitialLoad lists them. The fields live between requests only through the save, retrieve and
 * clean-up state methods, so their keys must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.String;
using Welririx.Security;
using Welririx.Inventory.MaterialsManagement;

namespace Welririx.Inventory.Transactions
{

    /// <summary>
    /// Holds the receipt workflow's state in fields that SaveStateSettings writes out and
    /// RetrieveStateSettings reads back on each request; a field that is added without being saved
    /// there is lost between postbacks.
    /// </summary>
    public class MaterialsManagerPOReceiptApplet : TransactionsApplet
    {
        /// <summary>
        /// Queue of tracked rows still waiting for a popup, keyed by a counter that starts at 1 in
        /// grid row order; entries are removed one at a time as each popup is opened.
        /// </summary>
        private Dictionary<int, PartInfo> LotStockParts = new Dictionary<int,PartInfo>();

        //-------------------------------------------------------------- 

        protected override string PageUrl
        {
            // The modal window that InitView opens; PagePath is the inherited base, and the finish
            // page is a sibling under the same folder.
            get { return PagePath + "/MaterialsManager/POReceipt.aspx"; }
        }   

        //-------------------------------------------------------------------------------


        const string m_BO_ReceiptTransaction = "ReceiptTransaction";
        
     
        /// <summary>
        /// Stock area code given to InitView; InitialLoad copies it into the receipt business
        /// object the first time the entry page loads.
        /// </summary>
        protected string m_StockAreaID;
        
        
        /// <summary>
        /// Each entry is itself an ArrayList of [transaction number, part number, quantity], built
        /// in that order by MaterialsManagerSavePOReceipt and read by index in InitialLoad.
        /// </summary>
        private System.Collections.ArrayList m_Transactions;

        /// <summary>
        /// Maps a part number to the object[,] tracking data returned by a popup; the save attaches
        /// it to that part's receipt, and a failed save sets it to null.
        /// </summary>
        private System.Collections.Hashtable m_htTrackedParts;

        /// <summary>
        /// Parent view id that DefaultCloseRule returns to when the modal closes.
        /// </summary>
        protected string m_ParentId;

        //-------------------------------------------------------------------------------

        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            

            // The base defaults run first, then the receipt business object is registered under
            // m_BO_ReceiptTransaction, so every later GetByID with that id returns this same
            // page-bound instance.
            result += base.SetDefaultValues();
            CompList.Add("Welririx.Inventory.ReceiptTransaction", m_BO_ReceiptTransaction);

            return result;
        }

        //-------------------------------------------------------------------------------

        protected override void SaveStateSettings()
        {
            // Each key written here must match a read in RetrieveStateSettings and a clear in
            // CleanUpStateSettings.
            SaveStateValue("mStockAreaID", m_StockAreaID);

            SaveStateValue("mTransactions", m_Transactions);
            SaveStateValue("SV_TrackedParts", m_htTrackedParts);
            SaveStateValue("mParentId", m_ParentId);
            SaveStateValue("LotStockParts", LotStockParts);
            
             
            

            base.SaveStateSettings();
        }

        //-------------------------------------------------------------------------------

        protected override Result RetrieveStateSettings()
        {
            m_StockAreaID = (string)GetStateValue("mStockAreaID");
           
            

            // Reads the values back under the same keys SaveStateSettings used, so the fields hold
            // what the previous request left.
            m_Transactions = (System.Collections.ArrayList)GetStateValue("mTransactions");
            m_htTrackedParts = (System.Collections.Hashtable)GetStateValue("SV_TrackedParts");
            
            

            m_ParentId = (string)GetStateValue("mParentId");
            // Uses the typed overload, so the queue comes back as the same dictionary type the
            // popups work through.
            LotStockParts = GetStateValue<Dictionary<int, PartInfo>>("LotStockParts");

            return base.RetrieveStateSettings();
        }

        //-------------------------------------------------------------------------------

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue("mStockAreaID");

            ClearStateValue("mTransactions");
            ClearStateValue("SV_TrackedParts");
            // SV_SourceId is not written in SaveStateSettings but directly by
            // OnGridManufacturerPopup, so it is cleared here as well.
            ClearStateValue("SV_SourceId");
            ClearStateValue("mParentId");
            ClearStateValue("LotStockParts");
            
        }


        //-------------------------------------------------------------------------------

        public Result InitView(string sStockAreaID, string ParentId)
        {
            // Stores the parent id before delegating, so DefaultCloseRule knows which view to
            // return to.
            m_ParentId = ParentId;
            return InitView(sStockAreaID);
        }

        //-------------------------------------------------------------------------------

        public Result InitView(string sStockAreaID)
        {
            Result result = Result.Success;

            // Opens the page as a 1000 by 636 modal with a localized title; the stock area is kept
            // in a field because the business object is only filled later, in InitialLoad.
            result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));

            //..... Store a reference to the current source field to use later
            m_StockAreaID = sStockAreaID;

            return result;
        }

        //-------------------------------------------------------------------------------

        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            //..... Load default state settings if present
            result += base.InitialLoad();

            // The same applet serves two pages: the finish page renders the saved transactions,
            // and any other page prepares a new receipt.
            if (Page.ViewPage.Contains("FinishTransaction"))
            {
                GroupBox gb = (GroupBox)FindControl("gbList");                
                Label lblCount = (Label)FindControl("lblCount");
                // The count label shows how many receipts the last successful save added.
                lblCount.Text = m_Transactions.Count.ToString();

                if (m_Transactions != null && gb != null)
                {
                    // Rows are placed absolutely: the first at 35px, each next one 45px lower,
                    // plus 20px more when DisplayTrackedParts adds a line. For example, rows at 35
                    // and 80 with no tracked parts; if the first row has tracked parts, its line
                    // sits at 55 and the second row at 100.
                    int itop = 35;
                    string template = "";

                    for (int i = 0; i < m_Transactions.Count; i++)
                    {
                        System.Collections.ArrayList transaction = (System.Collections.ArrayList)m_Transactions[i];

                        var textTemplate = new TextTemplate();
                        // Control ids are built from the top offset, which rises with every row,
                        // so each id is distinct.
                        textTemplate.ID = "tt" + itop.ToString();
                        // Fills the localized "ReceiptTransaction" text with quantity (entry 2)
                        // and part number (entry 1); the literal "{0}" passed first stays as a
                        // slot that the transaction-number label added below fills.
                        result += base.LoadLocalString(ref template, "ReceiptTransaction", "{0}", transaction[2].ToString(), transaction[1].ToString());
                        textTemplate.Template = template;

                        textTemplate.Style.Add("POSITION", "absolute");
                        textTemplate.Style.Add("LEFT", "20px");
                        textTemplate.AllowInternalLineBreak = false;
                        string sTop = itop.ToString() + "px";
                        textTemplate.Style.Add("TOP", sTop);
                        textTemplate.Width = 600;

                        var label = new Welririx.UI.Web.Controls.Label();
                        label.ID = "lbl" + itop.ToString();
                        label.Text = transaction[0].ToString();
                        // Clicking the label raises OpenPOReceiptTransaction, which reads the
                        // label's value as the transaction number to open.
                        label.InfoViewer = "OpenPOReceiptTransaction";
                        textTemplate.Labels.Add(label);

                        gb.Controls.Add(textTemplate);

                        if (m_htTrackedParts != null)
                        {
                            // Passed by ref so any extra line DisplayTrackedParts draws pushes
                            // later rows down.
                            DisplayTrackedParts(transaction[1].ToString(), ref itop);
                        }

                        itop += 45;
                    }
                }
            }
            else
            {
                // Entry page: the page-bound receipt gets the stock area from InitView and the
                // current user as the transaction's employee.
                var rcpt = (IReceiptTransaction)CompList.GetByID(m_BO_ReceiptTransaction);
                rcpt.StockArea.StockArea = m_StockAreaID;

                //... Set Transaction By
                rcpt.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;


                EditBox eb = (EditBox)FindControl("ebDate");
                if (eb != null)
                {
                    // The date box defaults to the server's current date, not the client's.
                    eb.Value = ServerApplication.GetDateNow();
                }
                
            }
            return result;

        }
        

        //-------------------------------------------------------------------------------

        public Result OnPOPopup()
        {
            Result result = Result.Success;
            // Opens the purchase order picker only when the PO number box has a value, and passes
            // that value to it as an int.
            object value = GetControlValueContaining("ebPONum");
            if (value != null)
            {
                // OnClosePOPopup is the callback that runs when the picker closes.
                result += CallChildApplet("Welririx.Inventory.MaterialsManagement.PurchaseOrderPopupApplet",
                                          new EventDelegate(OnClosePOPopup),
                                          Converter.CastToInt(value));
            }

            return result;
        }

        //-------------------------------------------------------------------------------

        public Result OnClosePOPopup(params Object[] parameters)
        {
            Result result = Result.Success;

            if (parameters != null && parameters.Length > 0)
            {
                // The picker hands back its GridState; when a row is selected, its key becomes the
                // PO number in ebPONum.
                GridState gs = parameters[0] as GridState;
                if (gs != null && gs.SelectedRows.Count > 0)
                {
                    result += SetControlValueContaining("ebPONum", gs.SelectedKey);
                }
            }
            return result;
        }

        //-------------------------------------------------------------------------------

        public Result LoadPO()
        {
            //method LOAD

            Result result = Result.Success;

            var rcpt = (IReceiptTransaction)CompList.GetByID(m_BO_ReceiptTransaction);
            // The table's column names match the gPOReceipt grid's column ids, so AddData below
            // can bind it directly.
            var grid = new DataTable();
            var po = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");

            grid.Columns.Add("gcPartNumber", typeof(string));
            grid.Columns.Add("gcLocation", typeof(string));
            grid.Columns.Add("gcDescription", typeof(string));
            // Starts as the delivery's outstanding quantity; for example, 10 scheduled with 4
            // already received gives 6.
            grid.Columns.Add("gcReceivedQty", typeof(double));
            grid.Columns.Add("gcPOLineNum", typeof(int));
            grid.Columns.Add("gcDeliveryNum", typeof(int));
            grid.Columns.Add("gcQtyReceived", typeof(double));
            grid.Columns.Add("gcQtyScheduled", typeof(double));

            // Unit and total cost start at 0; the user enters the unit cost and OnRowEdit works
            // out the total.
            grid.Columns.Add("gcUnitCost", typeof(double));
            grid.Columns.Add("gcTotalCost", typeof(double));
            grid.Columns.Add("gcQtyPerUOP", typeof(double));
            grid.Columns.Add("gcQuotedCostPerPO", typeof(double));
            grid.Columns.Add("gcQtyOrdered", typeof(double));

            grid.Columns.Add("gcManufacturer", typeof(string));
            grid.Columns.Add("gcManufacturerPartNum", typeof(string));
            // gcKey is the 1-based row counter that OnLocationPopup matches against the grid's
            // editor key; gcDeliveryKey is the key the save loads the delivery by.
            grid.Columns.Add("gcKey", typeof(int));
            grid.Columns.Add("gcDeliveryKey", typeof(int));

            int counter = 1;
            var collection = (IPurchaseOrderLineItemCollection)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrderLineItemCollection");

            // Loads only when the order key is above 1; otherwise the grid is left as it is and
            // Success is returned.
            if (rcpt.PurchaseOrder.PurchaseOrderKey > 1)
            {
                result += rcpt.PurchaseOrder.Load();

                if (result.IsSuccess && result.IsNoDataFound == false)
                {
                    // The vendor box is filled from the loaded order, which the save later
                    // requires whenever a packing slip number is given.
                    result += SetControlValueContaining("ebVendor", rcpt.PurchaseOrder.Vendor.Code);
                    collection.PurchaseOrder = rcpt.PurchaseOrder.PurchaseOrderKey;
                    result += collection.Load();
                    var op = new DBOperativeCollection();
                    string sComID = "Inventory";
                    string sName;

                    // The stock area is loaded, non-deleted rows only, so its key is available for
                    // the stock lookup below.
                    rcpt.StockArea.IsDeleted = 0;
                    result += rcpt.StockArea.Load();

                    var si = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
                    // Only part line items produce rows. A part needs a primary, non-deleted stock
                    // record, limited to the receipt's stock area when that key is above 1; a part
                    // with none is left out of the grid. When a record is found, each of the
                    // item's deliveries becomes its own row.
                    foreach (IPurchaseOrderLineItem item in collection)
                    {
                        if (item.LineItemType == PurchaseOrderItemType.Part)
                        {
                            // The filter collection and the stock component are reused for every
                            // item, so the filter must be cleared before each item's conditions
                            // are added.
                            op.Clear();
                            sName = "StockInformation.Part.PartKey";
                            op.Add(new IDOperativeByCommonID(sComID, sName, ComparisonOperator.Equals, item.PartCatalog.PartKey));
                            if (rcpt.StockArea.StockAreaKey > 1)
                            {
                                sName = "StockInformation.StockArea.StockAreaKey";
                                op.Add(new IDOperativeByCommonID(sComID, sName, ComparisonOperator.Equals, rcpt.StockArea.StockAreaKey));
                            }
                            //ClassifyStockAreaPrimaryLocations
                            sName = "StockInformation.PrimaryLocation";
                            op.Add(new IDOperativeByCommonID(sComID, sName, ComparisonOperator.Equals, 'Y'));
                            sName = "StockInformation.IsDeleted";
                            op.Add(new IDOperativeByCommonID(sComID, sName, ComparisonOperator.Equals, 0));
                            Result resultStockInfo = si.Load(op);
                            if (resultStockInfo.IsSuccess && resultStockInfo.IsNoDataFound == false)
                            {
                                foreach (IPurchaseOrderDelivery delivery in item.PurchaseOrderDeliveries)
                                {
                                    grid.Rows.Add(item.PartCatalog.PartNumber, si.StockLocation.LocationName, item.PartCatalog.Description, delivery.Quantity - delivery.QuantityReceived, item.POLineNumber,
                                                  delivery.DeliveryNumber, delivery.QuantityReceived, delivery.Quantity,
                                                  0, 0, item.QuantityPerUOP, Converter.CastToDouble(item.POLineCost), item.QuantityOrdered,
                                                  item.Manufacturer.Code, item.ManufacturerPartCatalog.ManufacturerPartNumber, counter, delivery.PurchaseOrderDeliveryKey);
                                    counter++;
                                }
                            }
                            // The lookup's outcome is merged whether or not it added any rows.
                            result += resultStockInfo;
                        }
                    }


                    GridState gs = (GridState)GetControlValueContaining("gPOReceipt");
                    if (gs != null)
                    {
                        // Existing rows are cleared before the new table is added, so reloading an
                        // order replaces the rows rather than appending.
                        result += gs.ClearData();
                        result += gs.AddData(grid);
                    }
                }
            }

            return result;
        }

        //-------------------------------------------------------------------------------


        public Result MaterialsManagerSavePOReceipt()
        {
            Result result = Result.Success;
            // rcpt carries the header fields bound to the page; kRcpt is a separate component that
            // is reused for each grid row inside one named transaction.
            var rcpt = (IReceiptTransaction)CompList.GetByID(m_BO_ReceiptTransaction);
            //***************************
            var kRcpt = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
            var op = new DBOperativeCollection();

            string strCom, strName;
            string strVendorCode = (string)GetControlValueContaining("ebVendor");
            

            // A packing slip number requires a vendor; this check returns before any database
            // transaction is begun.
            if (rcpt.PackSlipNumber.Length > 0 && strVendorCode.Length == 0)
            {
                string strError = "VendorRequired";
                strError = LoadLocalString(strError, "");
                result += SetValidationMessage("ebVendor", strError);
                return result;
            }
                           

            int PONum = Converter.CastToInt(GetControlValueContaining("ebPONum"));
            int POlineNum = 0;
            int delNum = 0;
            // hasErrors starts from page validation; child applet validation is merged into
            // result, and either one blocks every AddReceipt call.
            bool hasErrors = !ValidatePageControls();


                result += ValidateChildApplets();
            

            string part = "";
            // The list is reset so the finish page shows only the receipts from this save.
            if (m_Transactions == null)
                m_Transactions = new System.Collections.ArrayList();
            else
                m_Transactions.Clear();


            //***************************
            result += kRcpt.BeginTransaction("AddPOReceipt");
            //***************************
            
            strCom = "Inventory";


            // The grid is read after the transaction has begun, so an empty grid still ends in the
            // rollback below.
            GridState gs = (GridState)GetControlValueContaining("gPOReceipt");

            //no data to save
            if (gs.Data == null || gs.Data.Table.Rows.Count == 0)
            {
                hasErrors = true;
                result += OpenMessageBox(LoadLocalString("NoPOReceipt"));
            }

            //***************************
            if (!hasErrors)
            {
                //***************************
                foreach (DataRow row in gs.Data.Table.Rows)
                {
                    //make sure the ArrayList is empty (only matters when we reset it later)
                    System.Collections.ArrayList arrTransaction = new System.Collections.ArrayList();
                    // Clearing the reused component stops one row's loaded parts, locations or
                    // tracking data from carrying into the next row.
                    result += kRcpt.Clear();


                    POlineNum = Converter.CastToInt(row["gcPOLineNum"]);
                    // The gcDeliveryKey column is used, not the delivery number, because the
                    // delivery is loaded by its key below.
                    delNum = Converter.CastToInt(row["gcDeliveryKey"]);
                    part = row["gcPartNumber"].ToString();
                    double receiveQty = Converter.CastToDouble(row["gcReceivedQty"]);
                    double cost = Converter.CastToDouble(row["gcUnitCost"]);
                    string manufacturer = row["gcManufacturer"].ToString();
                    string manufacturerPartNum = row["gcManufacturerPartNum"].ToString();
                    string location = row["gcLocation"].ToString();

                    kRcpt.Carrier = rcpt.Carrier;
                    kRcpt.Comments = rcpt.Comments;
                    kRcpt.Container = rcpt.Container;
                    kRcpt.PackSlipNumber = rcpt.PackSlipNumber;

                    // The vendor code goes on the receipt only when a packing slip number is
                    // present.
                    if (rcpt.PackSlipNumber != null)
                    {
                        kRcpt.Vendor.Code = strVendorCode;
                    }

                    kRcpt.StockArea.StockArea = rcpt.StockArea.StockArea;
                    kRcpt.TransactionDateTime = rcpt.TransactionDateTime;
                    kRcpt.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;
                    // Converts the double cost to decimal through its string form.
                    kRcpt.UnitCost = decimal.Parse(cost.ToString());
                    kRcpt.Quantity = receiveQty;
                    kRcpt.PurchaseOrder.PurchaseOrderKey = PONum;
                    kRcpt.PurchaseOrderItem.PurchaseOrder.PurchaseOrderKey = PONum;
                    kRcpt.PurchaseOrderItem.POLineNumber = POlineNum;
                    // Each reference object is loaded from the row's identifiers, and every
                    // outcome is merged into result, which decides below whether AddReceipt runs.
                    result += kRcpt.PurchaseOrderItem.Load();

                    kRcpt.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = delNum;
                    result += kRcpt.PurchaseOrderDelivery.Load();

                    kRcpt.Part.PartNumber = part;
                    kRcpt.Part.IsDeleted = 0;
                    result += kRcpt.Part.LoadByID();

                    kRcpt.Manufacturer.Code = manufacturer;
                    result += kRcpt.Manufacturer.Load();
                    kRcpt.ManufacturerCatalog.Part.PartNumber = manufacturerPartNum;
                    kRcpt.ManufacturerCatalog.Part.IsDeleted = 0;
                    result += kRcpt.ManufacturerCatalog.Part.Load();

                    kRcpt.StockArea.IsDeleted = 0;
                    // The stock area is loaded by id first, because its key is one of the
                    // conditions of the stock lookup that follows.
                    result += kRcpt.StockArea.LoadByID();
                    kRcpt.StockInformation.StockArea = kRcpt.StockArea;
                    // Finds the one non-deleted stock record that matches this row's location
                    // name, part number and stock area.
                    op.Clear();
                    strName = "StockInformation.IsDeleted";
                    op.Add(new IDOperativeByCommonID(strCom, strName, ComparisonOperator.Equals, 0));
                    strName = "StockInformation.StockLocation.LocationName";
                    op.Add(new IDOperativeByCommonID(strCom, strName, ComparisonOperator.Equals, location));
                    strName = "StockInformation.Part.PartNumber";
                    op.Add(new IDOperativeByCommonID(strCom, strName, ComparisonOperator.Equals, part));
                    strName = "StockInformation.StockArea.StockAreaKey";
                    op.Add(new IDOperativeByCommonID(strCom, strName, ComparisonOperator.Equals, kRcpt.StockArea.StockAreaKey));
                    result += kRcpt.StockInformation.Load(op);

                    // A row in a stock area the user has no access to is skipped with a message;
                    // hasErrors is not set, so the other rows can still commit.
                    if (HaveStockAreaAccRight(kRcpt.StockInformation.StockArea.StockAreaKey))
                    {
                        // Rows with a zero quantity are skipped. Once any row fails, hasErrors or
                        // the failed result stops AddReceipt for every later row.
                        if (!hasErrors && result.IsSuccess && kRcpt.Quantity > 0)
                        {
                            try
                            {
                               
                                    // Attaches the data the popup captured for this part and marks
                                    // it as overriding the serial entry.
                                    if (m_htTrackedParts != null && m_htTrackedParts.ContainsKey(part))
                                    {
                                        object[,] trackedParts  = (object[,])m_htTrackedParts[part];
                                        kRcpt.TrackedParts = trackedParts;
                                        kRcpt.OverrideSerial = true;
                                    }
                                                                 

                                kRcpt.ProcessCollectionsRecursively = true;
                                // This point is reached only while result is successful, so plain
                                // assignment replaces that success with AddReceipt's own outcome.
                                result = kRcpt.AddReceipt();
                                if (result.IsSuccess == false)
                                {
                                    // For this one code the business object's own description is
                                    // shown; other failures are handled after the loop.
                                    if (result.Code == 1078999)
                                    {
                                        OpenMessageBox(result.Description);
                                    }
                                    hasErrors = true;
                                }
                                else
                                {
                                    //***************************
                                    //store 1 - Number
                                    arrTransaction.Add(kRcpt.TransactionNumber);

                                    //store 2 - Part Number
                                    arrTransaction.Add(kRcpt.StockInformation.Part.PartNumber);

                                    //store 3 - Qty
                                    arrTransaction.Add(kRcpt.Quantity);

                                    // Stored in the order [number, part number, quantity], which
                                    // InitialLoad reads back by index.
                                    m_Transactions.Add(arrTransaction);

                                    //*****************************
                                }
                            }
                            catch (Exception e)
                            {
                                // The error is shown and the flag set; the loop goes on, but no
                                // later row calls AddReceipt.
                                OpenErrorBox(e);

                                //*************************
                                hasErrors = true;
                                //*************************
                            }
                        }
                    }
                    else
                    {
                        string strError = "NoStockAreaAccess";
                        LoadLocalString(ref strError, strError);
                        OpenMessageBox(strError);
                    }
                }
                //***************************
            }


            if (result.IsSuccess && !hasErrors)
            {
                // Every row's receipt is committed together, then the view switches to the finish
                // page, where InitialLoad lists m_Transactions.
                result += kRcpt.CommitTransaction("AddPOReceipt");
                result += SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");
            }
            else
            {

                // A single failure rolls back every receipt added in this save, so none of the
                // rows is partly saved.
                result += kRcpt.RollBackTransaction("AddPOReceipt");


                // Known codes are turned into localized messages, and result becomes the message
                // box outcome instead of the failure.
                if (result.Code == 1254996)
                {
                    string strError = "QuantitiesNotMatch";
                    strError = LoadLocalString(strError, typeof(TransactionsApplet));
                    result = OpenMessageBox(strError);
                }
                if (result.Code == 1254994)
                {
                    string strError = "TrackedPartsRequired";
                    strError = LoadLocalString(strError, typeof(TransactionsApplet));
                    result = OpenMessageBox(strError);
                }
                if (result.Code == 1254995)
                {
                    result = OpenMessageBox(result.Description);
                }

                // Tracking data is discarded, so another save attempt collects it again through
                // MaterialsManagerSavePrePOReceipt's popups.
                m_htTrackedParts = null;


            }

            return result;
        }

        //------------------------------------------------------------------------------------------------

        public Result OnRowEdit()
        {
            Result result = Result.Success;
            GridState gs = (GridState)GetControlValueContaining("gPOReceipt");
            string packing = GetControlValueContaining("ebPackingSlip").ToString();
            bool bEvent = true;

            if (gs != null && gs.UpdatedRows.Count > 0)
            {
                // Only the first updated row is checked. The total is received times unit cost;
                // for example, 6 at 2.5 gives 15, written back through the editor key.
                double dblReceived = Converter.CastToDouble(gs.UpdatedRows[0].Cells["gcReceivedQty"].Value);
                double dblUnitCost = Converter.CastToDouble(gs.UpdatedRows[0].Cells["gcUnitCost"].Value);
                double dblTotalCost = dblReceived * dblUnitCost;


                result += gs.SetCellValue(gs.EditorKey, gs.Columns["gcTotalCost"], dblTotalCost);
                //BugFix 48850
                if (dblUnitCost < 0)
                {
                    // A negative unit cost is rejected, and the message is attached to the
                    // received quantity cell.
                    result += SetValidationMessage("gPOReceipt!gcReceivedQty", LoadLocalString("NegativeUnitCost"));
                    bEvent = false;
                }
                //BugFix 48850

                if (dblUnitCost == 0 && packing.Length == 0 && dblReceived > 0)
                {
                    // A zero unit cost is allowed only when a packing slip is entered or nothing
                    // is received.
                    result += SetValidationMessage("gPOReceipt!gcUnitCost", LoadLocalString("UnitCostRequired"));
                    bEvent = false;
                }


                if (!isValidStockItem(GetControlValueContaining<string>("ebStockArea"), gs.UpdatedRows[0].Cells["gcLocation"].Value.ToString(), gs.UpdatedRows[0].Cells["gcPartNumber"].Value.ToString()))
                {
                    // Rejects a location where the part is not stocked within the stock area
                    // chosen on the page.
                    result += SetValidationMessage("gPOReceipt!gcLocation", LoadLocalString("NotStockedAtLocation"));
                    bEvent = false;
                }

            }
            if (bEvent)
            {
                // Edits are accepted and the grid refreshed only when every check passed;
                // otherwise the row stays in edit mode with its messages shown.
                result += gs.AcceptEdits();
                result += gs.SynchronizeDataView("");
                result += gs.Refresh(true);
            }
            return result;
        }

        //------------------------------------------------------------------------------------------------

        public Result OpenPOReceiptTransaction()
        {
            Result result = Result.Success;
            // The control that raised the event is a transaction label built in InitialLoad, so
            // its value is the transaction number to open.
            string txID = GetControlValueContaining(this.VContext.SourceID).ToString();

            if (txID != null)
            {
                // The viewer opens with no callback, so nothing on this page changes when it
                // closes.
                result += CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, txID);
            }
            return result;

        }

        //-------------------------------------------------------------------------------

        public Result MaterialsManagerSavePrePOReceipt()
        {
            Result result = Result.Success;

            string strPart;
            double dblQty;
            Double dblQtyPerUOP = 1;

            bool bSerialized = false;
            bool bLotNumber = false;
            int partKey = 1;
            int counter = 1;
            // The queue is rebuilt on every save attempt, so entries left over from an earlier
            // attempt are dropped.
            LotStockParts = new Dictionary<int, PartInfo>();
            GridState gs = (GridState)GetControlValueContaining("gPOReceipt");

            if (gs != null)
            {
                foreach (DataRow row in gs.Data.Table.Rows)
                {
                    strPart = row["gcPartNumber"].ToString();
                    dblQty = Converter.CastToDouble(row["gcReceivedQty"]);
                    // Quantities entered in purchase units are turned into single units when a
                    // per-unit factor is set; for example, 3 received at 12 per unit asks for 36
                    // tracked items. A factor of 0 or less leaves the quantity unchanged.
                    dblQtyPerUOP = Converter.CastToDouble(row["gcQtyPerUOP"]);
                    //get the ID's
                    //get the part
                    var PC = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    PC.IsDeleted = 0;
                    PC.PartNumber = strPart;
                    PC.LoadByID();


                    if (dblQtyPerUOP > 0)
                    {
                        dblQty = dblQty * dblQtyPerUOP;
                    }
                    bSerialized = PC.IsSerialized;
                    bLotNumber = PC.IsTrackedByLotNumber;
                    partKey = PC.PartKey;

                    //if the selected part is serial or lot or both then store the required info
                    if (bSerialized || bLotNumber)
                    {
                        if (bSerialized && !bLotNumber)
                        {
                            LotStockParts.Add(counter++, new PartInfo(LotSerializeStatus.Serialized, dblQty, partKey));
                        }
                        else if (!bSerialized && bLotNumber == true)
                        {
                            LotStockParts.Add(counter++, new PartInfo(LotSerializeStatus.Lot, dblQty, partKey));
                        }
                        else if (bSerialized)
                        {
                            if (bLotNumber)
                            {
                                LotStockParts.Add(counter++, new PartInfo(LotSerializeStatus.SeriallLot, dblQty, partKey));
                            }
                        }
                    }
                }
                //no tracked part then call savepoReceipt
                if (LotStockParts.Count == 0)
                    result += MaterialsManagerSavePOReceipt();
                else
                {
                    result += OpenLotStockPartPopup(LotStockParts);
                }
            }

            return result;
        }

        /// <summary>
        /// The parameter has the same name as the field and callers pass the field itself, so the
        /// removal below shortens the queue kept in state.
        /// </summary>
        private Result OpenLotStockPartPopup(Dictionary<int, PartInfo> LotStockParts)
        {
            Result result = Result.Success;
            PartInfo pInfo = new PartInfo(LotSerializeStatus.None, 0, 1);
            int iKey = 0;
            // Takes the first entry the enumeration yields and stops; with an empty queue, the
            // None default stays and no popup opens.
            foreach (KeyValuePair<int, PartInfo> aPair in LotStockParts)
            {
                iKey = aPair.Key;
                pInfo = aPair.Value;
                break;
            }
            // The entry is removed before its popup opens, so each queued row is asked about
            // exactly once.
            LotStockParts.Remove(iKey);

            switch (pInfo.PartStatus)
            {
                case LotSerializeStatus.Serialized:
                    // Every popup gets the scaled quantity and the part key, and returns to the
                    // same callback, which then moves on through the queue.
                    result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new EventDelegate(MaterialsManagerReturnFromSavePOReceipt), pInfo.Quantity, pInfo.PartKey);
                    break;
                case LotSerializeStatus.Lot:
                    result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new EventDelegate(MaterialsManagerReturnFromSavePOReceipt), pInfo.Quantity, pInfo.PartKey);
                    break;
                case LotSerializeStatus.SeriallLot:
                    result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new EventDelegate(MaterialsManagerReturnFromSavePOReceipt), pInfo.Quantity, pInfo.PartKey);
                    break;
            }
            return result;

        }

        private void DisplayTrackedParts(string sPartNo, ref int numTop)
        {
            string strSerialNumbers = string.Empty;
            string strLotNumbers = string.Empty;

            // Wraps this part's data in a one-entry table, the form GetSerialAndLotNumbers reads,
            // which gives back the serial and lot text.
            object[,] trackedParts = (object[,])m_htTrackedParts[sPartNo];
            Hashtable ht = new Hashtable();
            ht.Add(sPartNo, trackedParts);
            GetSerialAndLotNumbers(ht, out strSerialNumbers, out strLotNumbers);

            // A line is drawn only when there is serial or lot text; the 20px added reaches the
            // caller through ref.
            if (strSerialNumbers != string.Empty || strLotNumbers != string.Empty)
            {
                //put a line of text in between
                numTop = numTop + 20;
                SetupTrackedPartTemplate(strSerialNumbers, strLotNumbers, numTop);

            }
        }

        //----------------------------

        public Result MaterialsManagerReturnFromSavePOReceipt(params object[] info)
        {
            Result result = Result.Success;

            //get the tracked parts
            //and store them in the htTrackedParts

            if (info != null && info.Length > 0 && (info[0] is string))
            {
                // The popup returns a session key, the part number and an int; only the first two
                // are used.
                string sSessionKey = (string)info[0];
                string sPartNo = (string)info[1];
                int last = (int)info[2];

                // The tracking data is fetched from the database session under the key the popup
                // returned.
                object trackedParts = SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, sSessionKey);
                if (trackedParts != null)
                {

                    object[,] tp = (object[,])trackedParts;
                    if (m_htTrackedParts == null)
                    {
                        m_htTrackedParts = new Hashtable();
                        m_htTrackedParts.Add(sPartNo, tp);
                    }
                    else
                    {
                        // Stored per part number, so two rows with the same part keep only the
                        // data from the later popup.
                        m_htTrackedParts[sPartNo] = tp;
                    }
                }

                // Either opens the next queued popup or, once the queue is empty, runs the save,
                // which finishes the chain MaterialsManagerSavePrePOReceipt started.
                if (LotStockParts.Count == 0)
                    result += MaterialsManagerSavePOReceipt();
                else
                {
                    result += OpenLotStockPartPopup(LotStockParts);
                }

            }



            return result;
        }

        /// <summary>
        /// Counts the grid rows whose part is serialized or lot-tracked, which is how many popups a
        /// save would open.
        /// </summary>
        private Result PopupCount(GridState gs, string sPartColName, out int iPopupCount)
        {
            Result result = Result.Success;
            iPopupCount = 0;

            //how many popups are required?

            if (gs.Data != null)
            {
                foreach (DataRow row in gs.Data.Table.Rows)
                {
                    var strPart = row[sPartColName].ToString();
                    var PC = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    PC.IsDeleted = 0;
                    PC.PartNumber = strPart;
                    // result builds up across rows, so after any failed part load the rows that
                    // follow are not counted.
                    result += PC.LoadByID();

                    if (result.IsSuccess && result.IsNoDataFound == false)
                    {
                        if (PC.IsSerialized || PC.IsTrackedByLotNumber)
                        {
                            iPopupCount++;
                        }
                    }
                }
            }
            return result;
        }

        private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop)
        {

            GroupBox gb = (GroupBox)FindControl("gbList");
            if (gb != null)
            {

                int numTop = iTop;
                if (sSerialNumbers != string.Empty)
                {
                    var template = new TextTemplate();
                    template.Width = 520;
                    template.Height = 28;
                    template.Style.Add("POSITION", "absolute");
                    template.Style.Add("TOP", numTop.ToString() + "px");
                    template.Style.Add("LEFT", "20px");
                    template.Template = "{0} {1}";
                    gb.Controls.Add(template);

                    var lblSerialText = new Label();
                    lblSerialText.FormatType = EditBox.TextFormats.Default;
                    lblSerialText.Text = "Serial #: ";
                    lblSerialText.CssClass = "InventoryStyleClass";
                    template.Labels.Add(lblSerialText);

                    var lblSerial = new Welririx.UI.Web.Controls.Label();
                    lblSerial.FormatType = EditBox.TextFormats.Default;
                    lblSerial.Text = sSerialNumbers;
                    template.Labels.Add(lblSerial);

                    numTop = numTop + 24;
                }

                if (sLotNumbers != string.Empty)
                {
                    var template = new TextTemplate();
                    template.Width = 520;
                    template.Height = 28;
                    template.Style.Add("POSITION", "absolute");
                    template.Style.Add("TOP", numTop.ToString() + "px");
                    template.Style.Add("LEFT", "20px");
                    template.Template = "{0} {1}";
                    gb.Controls.Add(template);

                    var lblLotText = new Label();
                    lblLotText.FormatType = EditBox.TextFormats.Default;
                    lblLotText.Text = "Lot #: ";
                    lblLotText.CssClass = "InventoryStyleClass";
                    template.Labels.Add(lblLotText);

                    var lblLot = new Label();
                    lblLot.FormatType = EditBox.TextFormats.Default;
                    lblLot.Text = sLotNumbers;
                    template.Labels.Add(lblLot);

                }

            }
        }



        public Result OnGridManufacturerPopup()
        {
            Result result = Result.Success;
            string sSourceId = VContext.SourceID;
            // The source control id is kept in state so the close callback, on a later request,
            // can write the code back to the same control.
            SaveStateValue("SV_SourceId", sSourceId);
            var sData = (string)GetControlValueContaining(sSourceId);

            result = CallChildApplet("Welririx.Resources.ManufacturerPopupApplet", new EventDelegate(OnGridManufacturerPopupClosed), sData);

            return result;
        }

        //-------------------------------------------------------------------------------
        public Result OnGridManufacturerPopupClosed(params Object[] parameters)
        {
            Result result = Result.Success;

            if (parameters != null && parameters.Length > 0)
            {
                var code = parameters[0].ToString();
                // Reads the id saved by OnGridManufacturerPopup, so the picked manufacturer code
                // goes back to the control that opened the picker.
                string sSourceId = (string)GetStateValue("SV_SourceId");


                result += SetControlValueContaining(sSourceId, code);
            }

            return result;
        }
        //-------------------------------------------------------------------------------


        //-------------------------------------------------------------------------------

        public Result OnLocationPopup()
        {
            Result result = Result.Success;

            string StockArea = GetControlValContaining<string>("ebStockArea");

            //find the part passed over
            string Part = GetControlValueContaining<string>(VContext.SourceID);

            //get the part number for the line item selected
            GridState grid = (GridState)GetControlValue("gPOReceipt");
            // The editor key is the gcKey of the row being edited; First throws when no row has
            // that key.
            var iEditorKey = Converter.CastToInt(grid.EditorKey);

            var partNo = (grid.Data.Table.AsEnumerable().Where(p => p.Field<int>("gcKey") == iEditorKey).Select(p => p.Field<string>("gcPartNumber"))).First();
            // Sends the stock area, the source control's value and the row's part number, so the
            // location picker can list that part's stock locations.
            result = CallChildApplet("Welririx.Inventory.Transactions.ShowAreaPartLocationApplet", new EventDelegate(OnSelectLocation), StockArea, Part, partNo.ToString(), "Stock Location Popup", true);
            return result;
        }

        //-------------------------------------------------------------------------------

        public Result OnSelectLocation(params Object[] obj)
        {
            Result result = Result.Success;
            string TheLocation;

            if (obj != null && obj.Length > 0 && (obj[0] is Welririx.UI.Web.Controls.GridState))
            {
                var gs = (Welririx.UI.Web.Controls.GridState)obj[0];

                if (gs.SelectedRows.Count > 0)
                {
                    // The selected row's location name is written back to the control that opened
                    // the picker.
                    TheLocation = (gs.SelectedRows[0].Cells["StockInformation.StockLocation.LocationName"].Value).ToString();

                    result = SetControlValueContaining(this.VContext.SourceID, TheLocation);

                }
            }

            return result;
        }
        //-------------------------------------------------------------------------------

        public override Result DefaultCloseRule()
        {
            // Closes the modal and returns to the parent view saved in InitView, asking that
            // applet to run its search on return so it shows the new receipts.
            Result result = CloseModalView(m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction", null);
            return result;
        }


    }
}
