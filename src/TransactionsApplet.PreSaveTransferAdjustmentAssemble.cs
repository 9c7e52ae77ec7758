/*
 * Runs the pre-save step for return-to-vendor direct shipment, transfer, stock adjustment and
 * assemble transactions. Each PreSave method fills a component made with NewComponent using the
 * area, location and part of the working transaction in CompList, and reloads them. If the part is
 * untracked it saves at once; if it is serialized or lot-tracked it opens a child applet and hands
 * the save to a ReturnFrom callback. Picking popups return a GridState of selected rows, while
 * entry applets return a key to a database session value holding the tracked array. Callbacks
 * attach the tracked array to the working transaction, save it, and record the data in page state;
 * assemble gathers data across several popups before saving.
 */
using System;
using System.Web;
using System.Data;
using System.Collections;
using System.Resources;

using Welririx.Security;
using Welririx.Core;
using Welririx.Core.UI;
using Welririx.Core.Web;
using Welririx.Core.Data;
using Welririx.Core.Data.Session;
using Welririx.Core.Web.Events;
using Welririx.Core.Business;
using Welririx.Core.Search;

using Welririx.Inventory;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Utils;
using Welririx.UI.Web.Applets;
using Welririx.UI.Web.Privilege;
using Welririx.UI.Web.Controls.Menu;


namespace Welririx.Inventory.Transactions
{
    public partial class TransactionsApplet : TransactionBaseApplet
    {
        #region RTV
        /// <summary>
        /// Callback for the RTV tracked-part popup. Returns Success without saving when no
        /// GridState arrives or no row is selected. Otherwise it reads the part's serial and lot
        /// flags, turns the selected rows into a tracked array with GetTrackedInfo, attaches it to
        /// the RTV transaction and calls SaveReturnFromDirectShipment.
        /// </summary>
        public Result ReturnFromSaveReturnFromDirectShipment(params object[] info)
        {
            Result result = Result.Success;
            // A cancelled popup or an empty selection ends here, and the transaction stays
            // unsaved.
            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState grid = (GridState)info[0];
                if (grid != null && grid.SelectedRows.Count > 0)
                {
                    
                    IReturnToVendorTransaction tran =
                      (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
                    if (tran != null)
                    {
                        object[,] trackedData = null;
                        bool isSerial;
                        bool isLotNumber;
                        // GetTrackedInfo runs even if this load fails, so the check below needs
                        // both a successful load and a non-null array before anything is saved.
                        result = LoadTrackedInfo(tran.Part.PartNumber, out isSerial, out isLotNumber);
                        trackedData = GetTrackedInfo(grid, isSerial, isLotNumber);
                        if (result.IsSuccess && trackedData != null)
                        {
                            tran.TrackedParts = trackedData;
                            result = SaveReturnFromDirectShipment();
                            if (result.IsSuccess)
                            {
                                
                                // A new table replaces whatever "SV_TrackedParts" held before, so
                                // state keeps only the last saved part's tracked rows, keyed by
                                // part number.
                                Hashtable htTrackedParts = new Hashtable();
                                htTrackedParts.Add(tran.Part.PartNumber, trackedData);
                                this.SaveStateValue("SV_TrackedParts", htTrackedParts);
                            }
                        }
                        
                    }
                }
            }

            return result;
        }

        #endregion RTV

        #region Transfer
        /// <summary>
        /// Pre-save for a transfer. It copies the area, location and part from the working transfer
        /// into a scratch component and loads each one. Any missing row gives a validation message
        /// and no save. A tracked part opens the matching picking popup with the stock information
        /// key, and ReturnFromPreSaveTransfer does the save. An untracked part is saved directly.
        /// </summary>
        public Result PreSaveTransfer()
        {
            Result result = Result.Success;
            // The scratch component only decides the branch and supplies the stock key.
            // SaveTransfer and the callback both work on the transaction stored under
            // m_TFR_TRANSACTION.
            ITransferTransaction new_transfer = (ITransferTransaction)NewComponent("Welririx.Inventory.TransferTransaction");
            ITransferTransaction old_transfer = (ITransferTransaction)CompList.GetByID(m_TFR_TRANSACTION);


            if (new_transfer != null)
            {
                #region "Assign the stock keys to the 'To part'"
                // The area is loaded first because the location and stock information lookups
                // below take this loaded area object, not just its name.
                new_transfer.StockArea.StockArea = old_transfer.StockArea.StockArea;
                new_transfer.StockArea.IsDeleted = 0; // false
                result = new_transfer.StockArea.LoadByID();

                new_transfer.StockInformation.StockArea = new_transfer.StockArea;
                new_transfer.StockInformation.StockLocation.LocationName = old_transfer.StockInformation.StockLocation.LocationName;
                new_transfer.StockInformation.StockLocation.IsDeleted = 0; // false
                new_transfer.StockInformation.StockLocation.StockArea =
                    new_transfer.StockArea; // have to assign the key, cant just leave it as assigning the name to lookup the key... not unique
                // Each lookup result is combined into result, so the single IsNoDataFound check
                // below covers the area, location, part and stock record together.
                result += new_transfer.StockInformation.StockLocation.LoadByID();

                new_transfer.StockInformation.Part.PartNumber = old_transfer.StockInformation.Part.PartNumber;
                new_transfer.StockInformation.Part.IsDeleted = 0;
                result += new_transfer.StockInformation.Part.LoadByID();


                // The stock record is loaded last, once its area, location and part are all set on
                // it.
                new_transfer.StockInformation.IsDeleted = 0; // false
                result += new_transfer.StockInformation.LoadByID();  // it returns nothing unless i set the IsDeleted to false

                #endregion

                // Stops with a message on the part number field when any of the combined lookups
                // found no row. No popup opens and nothing is saved.
                if (result.IsNoDataFound)
                {
                    // msg starts as the resource key "NoAreaPartLoc", and LoadLocalString replaces
                    // it with the text that is shown.
                    string msg = "NoAreaPartLoc";
                    LoadLocalString(ref msg, msg);
                    SetValidationMessage("ebPartNumber", msg);
                }
                else
                {
                    bool isSerial = new_transfer.StockInformation.Part.IsSerialized;
                    bool isLotNumber = new_transfer.StockInformation.Part.IsTrackedByLotNumber;

                    // The two flags give four cases: serialized only, lot only, both, or neither.
                    // Each tracked case opens a different popup but uses the same callback and the
                    // same stock information key.
                    if (isSerial && !isLotNumber)
                    {
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet",
                            new EventDelegate(ReturnFromPreSaveTransfer), new object[] {new_transfer.StockInformation.StockInformationKey});
                    }
                    else if (!isSerial && isLotNumber)
                    {
                        result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet",
                            new EventDelegate(ReturnFromPreSaveTransfer), new object[] { new_transfer.StockInformation.StockInformationKey });
                    }
                    else if (isSerial && isLotNumber)
                    {
                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet",
                            new EventDelegate(ReturnFromPreSaveTransfer), new object[] { new_transfer.StockInformation.StockInformationKey });
                    }
                    else
                    {
                        // The untracked case assigns rather than combines, so the returned result
                        // is the save's outcome alone.
                        result = SaveTransfer();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Callback for the transfer picking popup. It needs a GridState with selected rows and
        /// works like the RTV callback. It also sets OverrideSerial on the working transfer before
        /// calling SaveTransfer.
        /// </summary>
        public Result ReturnFromPreSaveTransfer(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState grid = (GridState)info[0];
                if (grid != null && grid.SelectedRows.Count > 0)
                {
                    
                    ITransferTransaction tran =
                      (ITransferTransaction)CompList.GetByID(m_TFR_TRANSACTION);
                    if (tran != null)
                    {
                        object[,] trackedData = null;
                        bool isSerial;
                        bool isLotNumber;

                        result = LoadTrackedInfo(tran.StockInformation.Part.PartNumber, out isSerial, out isLotNumber);
                        trackedData = GetTrackedInfo(grid, isSerial, isLotNumber);
                        if (result.IsSuccess && trackedData != null)
                        {
                            tran.TrackedParts = trackedData;
                            // Set after TrackedParts and before SaveTransfer, so the save sees
                            // both values.
                            tran.OverrideSerial = true;
                            result = SaveTransfer();
                            if (result.IsSuccess)
                            {
                                
                                Hashtable htTrackedParts = new Hashtable();
                                htTrackedParts.Add(tran.StockInformation.Part.PartNumber, trackedData);
                                this.SaveStateValue("SV_TrackedParts", htTrackedParts);
                            }
                        }
                        
                    }
                }
            }

            return result;
        }
        #endregion Transfer

        #region Adjustment
        /// <summary>
        /// Pre-save for a stock adjustment. It needs both the scratch and the working component. It
        /// loads the area, location and part the same way as a transfer. The sign of the adjustment
        /// quantity then picks the child applet: positive opens an entry applet given the quantity
        /// and part key, negative opens a picking popup given the stock information key, and zero
        /// saves directly.
        /// </summary>
        public Result PreSaveAdjustment()
        {
            Result result = Result.Success;
            IStockAdjustmentTransaction new_adjust = (IStockAdjustmentTransaction)NewComponent("Welririx.Inventory.StockAdjustmentTransaction");
            IStockAdjustmentTransaction old_adjust = (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);
            

            if (new_adjust != null && old_adjust != null)
            {
                #region "Assign the stock keys to the 'Adjust part'"
                new_adjust.StockArea.StockArea = old_adjust.StockArea.StockArea;
                new_adjust.StockArea.IsDeleted = 0; // false
                result = new_adjust.StockArea.LoadByID();

                new_adjust.StockInformation.StockArea = new_adjust.StockArea;
                new_adjust.StockInformation.StockLocation.LocationName = old_adjust.StockInformation.StockLocation.LocationName;
                new_adjust.StockInformation.StockLocation.IsDeleted = 0; // false
                new_adjust.StockInformation.StockLocation.StockArea =
                    new_adjust.StockArea; // have to assign the key, cant just leave it as assigning the name to lookup the key... not unique
                result += new_adjust.StockInformation.StockLocation.LoadByID();

                new_adjust.StockInformation.Part.PartNumber = old_adjust.StockInformation.Part.PartNumber;
                new_adjust.StockInformation.Part.IsDeleted = 0;
                result += new_adjust.StockInformation.Part.LoadByID();


                new_adjust.StockInformation.IsDeleted = 0; // false
                result += new_adjust.StockInformation.LoadByID();  // it returns nothing unless i set the IsDeleted to false

                #endregion

                if (result.IsNoDataFound)
                {
                    string msg = "NoAreaPartLoc";
                    LoadLocalString(ref msg, msg);
                    SetValidationMessage("ebPartNumber", msg);
                }
                else
                {
                    bool isSerial = new_adjust.StockInformation.Part.IsSerialized;
                    bool isLotNumber = new_adjust.StockInformation.Part.IsTrackedByLotNumber;

                    #region Get adjustment qty
                    // When no quantity is set yet, GetTheAdjustedQty is called. The value is then
                    // read again from old_adjust, so anything that call stores on the working
                    // transaction is what decides the branch. If it is still zero, the direct save
                    // below is used.
                    if (old_adjust.AdjustmentQuantity == 0)
                    {
                        result += this.GetTheAdjustedQty();
                    }

                    // Example: a quantity of 3 on a serialized-only part opens
                    // SerializedPartApplet with {3, PartKey}. A quantity of -2 opens
                    // SerializedPartPopupApplet with the stock key, and 0 calls SaveAdjustment.
                    double adjustmentQty = old_adjust.AdjustmentQuantity;
                    #endregion

                    if (adjustmentQty > 0)
                    {
                        #region "Positive Adjustment"
                        if (isSerial && !isLotNumber)
                        {
                            result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet",
                                new EventDelegate(ReturnFromPositiveAdjustment), new object[] { adjustmentQty, new_adjust.StockInformation.Part.PartKey });
                        }
                        else if (!isSerial && isLotNumber)
                        {
                            result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet",
                                new EventDelegate(ReturnFromPositiveAdjustment), new object[] { adjustmentQty, new_adjust.StockInformation.Part.PartKey });
                        }
                        else if (isSerial && isLotNumber)
                        {
                            result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet",
                                new EventDelegate(ReturnFromPositiveAdjustment), new object[] { adjustmentQty, new_adjust.StockInformation.Part.PartKey });
                        }
                        else
                        {
                            // An untracked part with a positive quantity needs no serial or lot
                            // entry, so it saves immediately.
                            result = SaveAdjustment();
                        }
                        #endregion
                    }
                    else if (adjustmentQty < 0)
                    {
                        #region "Negative Adjustment"
                        if (isSerial && !isLotNumber)
                        {
                            result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet",
                                new EventDelegate(ReturnFromNegativeAdjustment), new object[] { new_adjust.StockInformation.StockInformationKey });
                        }
                        else if (!isSerial && isLotNumber)
                        {
                            result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet",
                                new EventDelegate(ReturnFromNegativeAdjustment), new object[] { new_adjust.StockInformation.StockInformationKey });
                        }
                        else if (isSerial && isLotNumber)
                        {
                            result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet",
                                new EventDelegate(ReturnFromNegativeAdjustment), new object[] { new_adjust.StockInformation.StockInformationKey });
                        }
                        else
                        {
                            // An untracked part with a negative quantity has nothing to pick, so
                            // it also saves immediately.
                            result = SaveAdjustment();
                        }
                        #endregion
                    }
                    else
                    {
                        result = SaveAdjustment();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Callback for the positive-adjustment entry applets. info[0] must be a string key, and
        /// the tracked array is read from the database session under that key. OverrideSerial and
        /// TrackedParts are set on the working adjustment before saving. A missing session value
        /// leaves the adjustment unsaved and returns Success.
        /// </summary>
        public Result ReturnFromPositiveAdjustment(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0 && info[0] is string)
            {
                string skey = (string)info[0];
                
                object trackedData = SessionUtils.GetDatabaseSessionValue(this.VContext.Session, this.CurrentUser, skey);
                IStockAdjustmentTransaction tran =
                                        (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);

                if (trackedData != null)
                {
                    // The stored value must be a two-dimensional object array, or this cast throws
                    // InvalidCastException.
                    object[,] tracked = (object[,])trackedData;
                    
                    tran.OverrideSerial = true;
                    tran.TrackedParts = tracked;

                    if (result.IsSuccess)
                    {
                        result = SaveAdjustment();
                        if (result.IsSuccess)
                        {
                            
                            Hashtable htTrackedParts = new Hashtable();
                            htTrackedParts.Add(tran.StockInformation.Part.PartNumber, tracked);
                            this.SaveStateValue("SV_TrackedParts", htTrackedParts);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Callback for the negative-adjustment picking popups. It needs a GridState with selected
        /// rows and follows the transfer callback's steps. It does not set OverrideSerial before
        /// SaveAdjustment.
        /// </summary>
        public Result ReturnFromNegativeAdjustment(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState grid = (GridState)info[0];
                if (grid != null && grid.SelectedRows.Count > 0)
                {
                    
                    IStockAdjustmentTransaction tran =
                      (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);
                    if (tran != null)
                    {
                        object[,] trackedData = null;
                        bool isSerial;
                        bool isLotNumber;

                        result = LoadTrackedInfo(tran.StockInformation.Part.PartNumber, out isSerial, out isLotNumber);
                        trackedData = GetTrackedInfo(grid, isSerial, isLotNumber);
                        if (result.IsSuccess && trackedData != null)
                        {
                            tran.TrackedParts = trackedData;
                            result = SaveAdjustment();
                            if (result.IsSuccess)
                            {
                                
                                Hashtable htTrackedParts = new Hashtable();
                                htTrackedParts.Add(tran.StockInformation.Part.PartNumber, trackedData);
                                this.SaveStateValue("SV_TrackedParts", htTrackedParts);
                            }
                        }
                        
                    }
                }
            }

            return result;
        }


        #endregion Adjustment

        #region Assemble/Disassemble

        /// <summary>
        /// Pre-save for assemble and disassemble. It loads the from-part keys and clears earlier
        /// assembled tracked data. It checks that every kit part's required quantity equals its
        /// specified quantity, then counts the tracked parts that need a popup. It opens one issue
        /// popup per tracked kit part and one receipt entry applet for a tracked assembled part.
        /// Each popup is passed the number of popups still to be opened, so the issue callback can
        /// tell when it is the last. With nothing tracked, the transaction saves directly.
        /// </summary>
        public Result PreSaveAssembleTran()
        {
            Result result = Result.Success;
            IAssembleTransaction new_ast = (IAssembleTransaction)NewComponent("Welririx.Inventory.AssembleTransaction");
            IAssembleTransaction old_ast = (IAssembleTransaction)CompList.GetByID(m_ASS_TRANSACTION);

           
            if (new_ast != null)
            {
                #region "Assign the stock keys to the 'from part'"
                new_ast.StockArea.StockArea = old_ast.StockArea.StockArea;
                new_ast.StockArea.IsDeleted = 0; // false
                result = new_ast.StockArea.LoadByID();

                new_ast.StockInformation.StockArea = new_ast.StockArea;
                new_ast.StockInformation.StockLocation.LocationName = old_ast.StockInformation.StockLocation.LocationName;
                new_ast.StockInformation.StockLocation.IsDeleted = 0; // false
                new_ast.StockInformation.StockLocation.StockArea =
                    new_ast.StockArea; // have to assign the key, cant just leave it as assigning the name to lookup the key... not unique
                result += new_ast.StockInformation.StockLocation.LoadByID();

                new_ast.StockInformation.Part.PartNumber = old_ast.StockInformation.Part.PartNumber;
                new_ast.StockInformation.Part.IsDeleted = 0;
                result += new_ast.StockInformation.Part.LoadByID();


                new_ast.StockInformation.IsDeleted = 0; // false
                result += new_ast.StockInformation.LoadByID();  // it returns nothing unless i set the IsDeleted to false

                #endregion

                if (result.IsNoDataFound)
                {
                    string msg = "NoAreaPartLoc";
                    LoadLocalString(ref msg, msg);
                    SetValidationMessage("ebPartNumber", msg);
                }
                else
                {
                    // Empties the accumulated table before a new round, so the Hashtable.Add calls
                    // in the callbacks do not meet part numbers left from an earlier attempt.
                    this.ClearAssembleParts();

                    #region Validations
                    // All three tables are keyed by kit part number. oKitStockInfo holds a
                    // DataTable per part, and the other two hold values parsed as doubles via
                    // ToString. A part missing from either quantity table makes the indexer return
                    // null and ToString throw.
                    Hashtable htKits = this.GetStateValue("oKitStockInfo") as Hashtable;
                    Hashtable htPartQty = this.GetStateValue("oKitPartQty") as Hashtable;
                    Hashtable htPartSpecQty = this.GetStateValue("oKitQtySpecified") as Hashtable;

                    
                    double reqQty = 0;
                    double specQty = 0;
                    bool isQtySpec = true;

                    // Example: if part A is required at 2 but specified at 1, the message names A,
                    // isQtySpec becomes false and the loop stops at that first mismatch. The popup
                    // count is still worked out and stored, but nothing opens or saves.
                    foreach (string partNumQty in htKits.Keys)
                    {
                        reqQty = double.Parse(htPartQty[partNumQty].ToString());
                        specQty = double.Parse(htPartSpecQty[partNumQty].ToString());

                        if (reqQty != specQty)
                        {
                            string msgline = "QtyReqSpecNotSame";
                            result += LoadLocalString(ref msgline, "QtyReqSpecNotSame", new string[] { partNumQty });
                            OpenMessageBox(msgline);
                            isQtySpec = false;
                            break;
                        }
                    }

                    #endregion Validation

                    int popupCount = 0;
                    
                    #region get popup count
                    // Adds one for each kit part that is serialized or lot-tracked, plus one for
                    // the assembled part if it is tracked. Example: kits A (serial), B (untracked)
                    // and C (lot) with a serialized assembled part give 3.
                    System.Collections.IDictionaryEnumerator retEnum = htKits.GetEnumerator();
                    while (retEnum.MoveNext())
                    {
                        IPartCatalog kitPart = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                        kitPart.IsDeleted = 0;
                        kitPart.PartNumber = (string)retEnum.Key;
                        result = kitPart.LoadByID();
                        if (kitPart.IsSerialized || kitPart.IsTrackedByLotNumber)
                        {
                            popupCount++;
                        }
                    }
                    if (new_ast.StockInformation.Part.IsSerialized || new_ast.StockInformation.Part.IsTrackedByLotNumber)
                    {
                        popupCount++;
                    }
                    // The total is kept in state under "SV_PopupCount" in addition to being used
                    // locally below.
                    SaveStateValue("SV_PopupCount", popupCount);
                    #endregion

                    if (isQtySpec)
                    {
                        if (popupCount > 0)
                        {
                            #region Count serialized tracked parts for Issue
                            #region Get serialized tracked parts for Issue
                            // Each tracked kit part decrements the count before its popup opens
                            // and passes what remains. With the count of 3 from the example, A
                            // receives 2, C receives 1, and the assembled part's receipt applet
                            // receives 0.
                            IDictionaryEnumerator issueEnum = htKits.GetEnumerator();
                            {
                                bool isSerial = false;
                                bool isLotTracked = false;

                                while (issueEnum.MoveNext())
                                {
                                    string partNumber = (string)issueEnum.Key;
                                    DataTable dt = (DataTable)issueEnum.Value;
                                    // The stock key is the first column of the first row of the
                                    // part's DataTable, so each table needs at least one row.
                                    int stkKey = Converter.CastToInt(dt.Rows[0][0]);

                                    IPartCatalog tmppart = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                                    tmppart.IsDeleted = 0;
                                    tmppart.PartNumber = partNumber;
                                    Result partResult = tmppart.LoadByID();
                                    result += partResult;

                                    // A kit part whose catalog load fails or finds no row opens no
                                    // popup, even though it may have been counted above.
                                    if (partResult.IsSuccess && !partResult.IsNoDataFound)
                                    {
                                        
                                        isSerial = tmppart.IsSerialized;
                                        isLotTracked = tmppart.IsTrackedByLotNumber;
                                        
                                        if (isSerial || isLotTracked)
                                        {
                                            popupCount--;
                                            if (isSerial && !isLotTracked)
                                            {
                                                result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet",
                                                            new EventDelegate(ReturnFromPreSaveAssembleForIssue), new object[] { stkKey, popupCount });
                                            }
                                            else if (!isSerial && isLotTracked)
                                            {
                                                result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet",
                                                        new EventDelegate(ReturnFromPreSaveAssembleForIssue), new object[] { stkKey, popupCount });
                                            }
                                            else if (isSerial && isLotTracked)
                                            {
                                                result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet",
                                                        new EventDelegate(ReturnFromPreSaveAssembleForIssue), new object[] { stkKey, popupCount });
                                            }
                                        }
                                    }
                                }

                                bool serialpart = new_ast.StockInformation.Part.IsSerialized;
                                bool lotpart = new_ast.StockInformation.Part.IsTrackedByLotNumber;
                                double curQty = 0;
                                double toQty = 1;
                                decimal tQty = 0;

                                // The working quantity is copied across so that
                                // GetActualReceivedQty works from it. curQty, tQty and toQty are
                                // filled by reference, and curQty is the quantity handed to the
                                // entry applet.
                                new_ast.Quantity = old_ast.Quantity;

                                // Get the actual 'To quantity'
                                new_ast.GetActualReceivedQty(new_ast.TransType, ref curQty, ref tQty , ref toQty);

                                // The assembled part gets an entry applet with a quantity and part
                                // key, as positive adjustments do, rather than a picking popup
                                // with a stock key.
                                if (serialpart || lotpart)
                                {
                                    popupCount--;
                                    if (serialpart && !lotpart)
                                    {
                                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet",
                                                    new EventDelegate(ReturnFromPreSaveAssembleForReceipt), new object[] { curQty, new_ast.StockInformation.Part.PartKey, popupCount });
                                    }
                                    else if (!serialpart && lotpart)
                                    {
                                        result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet",
                                                    new EventDelegate(ReturnFromPreSaveAssembleForReceipt), new object[] { curQty, new_ast.StockInformation.Part.PartKey, popupCount });
                                    }
                                    else if (serialpart && lotpart)
                                    {
                                        result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet",
                                                    new EventDelegate(ReturnFromPreSaveAssembleForReceipt), new object[] { curQty, new_ast.StockInformation.Part.PartKey, popupCount });
                                    }
                                }

                                #endregion Get serialized tracked parts for Issue
                            }
                            #endregion Count serialized tracked parts for Issue
                        }
                        else
                        {
                            // Reached only when the quantities match and no part is tracked. On a
                            // quantity mismatch, neither this nor any popup runs.
                            result = this.SaveAssembleTransaction();
                        }
                    }
                }
            }
            return result;
        }



        /// <summary>
        /// Callback for each kit-part issue popup. info[0] is the GridState, info[1] is cast as a
        /// part number, and info[2] is the count of popups opened after this one. It reloads the
        /// part's flags, converts the selected rows, and stores them by part number in
        /// "SV_ASSEMBLEDTRACKEDPARTS". It saves only when the count is 0.
        /// </summary>
        public Result ReturnFromPreSaveAssembleForIssue(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                IAssembleTransaction tran = (IAssembleTransaction)CompList.GetByID(m_ASS_TRANSACTION);
                GridState grid = (GridState)info[0];
                string partnum = (string)info[1];
                int ctr = (int)info[2];

                if (grid != null && grid.SelectedRows.Count > 0 && tran != null)
                {
                    object[,] trackedData = null;
                    IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    part.IsDeleted = 0;
                    part.PartNumber = partnum;
                    part.LoadByID();

                    bool isSerial = part.IsSerialized;
                    bool isLotNumber = part.IsTrackedByLotNumber;
                    trackedData = GetTrackedInfo(grid, isSerial, isLotNumber);

                    // The first callback of a round creates and stores the table, and later
                    // callbacks add to the table already held in state.
                    if (this.GetStateValue("SV_ASSEMBLEDTRACKEDPARTS") == null)
                    {
                        Hashtable htTrackedParts = new Hashtable();
                        htTrackedParts.Add(partnum, trackedData);
                        this.SaveStateValue("SV_ASSEMBLEDTRACKEDPARTS", htTrackedParts);
                    }
                    else
                    {
                        Hashtable htTrackedParts = (Hashtable)this.GetStateValue("SV_ASSEMBLEDTRACKEDPARTS");
                        // Hashtable.Add throws ArgumentException if this part number is already
                        // present, so each kit part may come back only once per round.
                        htTrackedParts.Add(partnum, trackedData);
                    }
                    // A count of 0 means this popup was the last one opened. When the assembled
                    // part is tracked, its receipt applet gets the 0 instead, so no issue callback
                    // saves.
                    if (ctr == 0)
                    {
                        result = SaveAssembleTransaction();
                    }
                    
                }
            }

            return result;
        }

        /// <summary>
        /// Callback for the assembled part's receipt entry applet. It reads the tracked array from
        /// the database session using the string key in info[0]. It stores the array under the
        /// assembled part's number in "SV_ASSEMBLEDTRACKEDPARTS", sets OverrideSerial and saves
        /// without checking any popup count.
        /// </summary>
        public Result ReturnFromPreSaveAssembleForReceipt(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0 && info[0] is string)
            {
                IAssembleTransaction tran = (IAssembleTransaction)CompList.GetByID(m_ASS_TRANSACTION);
                
                string skey = (string)info[0];
                object[,] trackedData = (object[,])SessionUtils.GetDatabaseSessionValue(this.VContext.Session,
                    this.CurrentUser, skey);

                if (trackedData != null)
                {
                    // Creates the table when no issue callback has stored one yet, for example
                    // when no kit part is tracked.
                    if (this.GetStateValue("SV_ASSEMBLEDTRACKEDPARTS") == null)
                    {
                        Hashtable htTrackedParts = new Hashtable();
                        htTrackedParts.Add(tran.StockInformation.Part.PartNumber, trackedData);
                        this.SaveStateValue("SV_ASSEMBLEDTRACKEDPARTS", htTrackedParts);
                    }
                    else
                    {
                        Hashtable htTrackedParts = (Hashtable)this.GetStateValue("SV_ASSEMBLEDTRACKEDPARTS");
                        htTrackedParts.Add(tran.StockInformation.Part.PartNumber, trackedData);
                    }


                    tran.OverrideSerial = true;
                    result = SaveAssembleTransaction();
                }
            }

            return result;
        }

        /// <summary>
        /// Empties the table in place and leaves the state entry itself set. Does nothing when no
        /// table has been stored yet.
        /// </summary>
        private void ClearAssembleParts()
        {
            if (this.GetStateValue("SV_ASSEMBLEDTRACKEDPARTS") != null)
            {
                Hashtable htTrackedParts = (Hashtable)this.GetStateValue("SV_ASSEMBLEDTRACKEDPARTS");
                htTrackedParts.Clear();
            }
        }
        #endregion Assemble/Disassemble
    }
}
