/*
 * Drives the stock adjustment screen of the transactions applet: it resolves the typed stock area,
 * part and location to stored records, works out adjustment quantities, and saves the adjustment
 * inside a named business transaction. SaveAdjustment is the centre. When the save fails with
 * result code 67997 it stores candidate costs in page state and opens the ProvideUnitCost modal.
 * There OnRadioSelected toggles the manual cost box, and ContinueWithUnitCost closes the modal
 * toward RunTheAdjustmentAgain. That method picks a unit cost from state and calls SaveAdjustment
 * again. The methods share the adjustment component stored in CompList under m_ADJ_TRANSACTION,
 * together with named page state values.
 */
using System;
using System.Data;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;   
using Welririx.UI.Web.Forms;
using Welririx.UI.Web.Security;
using Welririx.WebApplication.Business;  
using Welririx.WebApplication.Business.Service;  

namespace Welririx.Inventory.Transactions 
{
	//---------------------------------------------------------------------------------
	public partial class TransactionsApplet: TransactionBaseApplet
	{
        /// <summary>
        /// Looks up the stock information record matching the area, part and location typed on the
        /// page, then opens the reserve lookup child applet for that record. Each key starts at 1
        /// and is replaced only when its lookup succeeds and returns data. An unmatched or empty
        /// field therefore falls back to key 1 rather than stopping the method.
        /// </summary>
        public Result ReserveTransactionPopup()
        {
            Result _result = Result.Success;
            string sStockArea, sPartNumber, sLocation;
            int iStockArea, iPartNumber, iLocation, iStockInformationKey;

            sStockArea = (string)GetControlValueContaining("ebStockArea");
            sPartNumber = (string)GetControlValueContaining("ebPartNumber");
            sLocation = (string)GetControlValueContaining("ebLocationName");

            iStockArea = 1;
            iPartNumber = 1;
            iLocation = 1;

            iStockInformationKey = 1;

            // An empty area text skips the area query entirely, so iStockArea keeps its default of
            // 1.
            if (sStockArea.Length > 0)
            {
                IStockArea objArea = base.NewComponent<IStockArea>();
                // Each load's result is folded into _result. A failure here therefore also carries
                // into the checks made after the later loads.
                _result = _result + objArea.Load(area => area.StockArea == sStockArea && area.IsDeleted == 0);
                if (_result.IsSuccess && !(_result.IsNoDataFound))
                {
                    iStockArea = objArea.StockAreaKey;
                }
            }

            if (sPartNumber.Length > 0)
            {
                IPartCatalog objPart = base.NewComponent<IPartCatalog>();
                _result = _result + objPart.Load(part => part.PartNumber == sPartNumber && part.IsDeleted == 0);
                if (_result.IsSuccess && !(_result.IsNoDataFound))
                {
                    iPartNumber = objPart.PartKey;
                }
            }

            // An empty or null location name is turned into a single space before the query. The
            // location lookup then compares LocationName against " ".
            sLocation = string.IsNullOrEmpty(sLocation) ? " " : sLocation;

            IStockLocation objLocation = base.NewComponent<IStockLocation>();
            // The location is matched within the resolved area key, so the same location name
            // under another area is not picked up.
            _result = _result + objLocation.Load(location => location.StockArea.StockAreaKey == iStockArea && location.LocationName == sLocation && location.IsDeleted == 0);
            if (_result.IsSuccess && !(_result.IsNoDataFound))
            {
                iLocation = objLocation.StockLocationKey;
            }

            IStockInformation objStockInfo = base.NewComponent<IStockInformation>();
            // The stock information record is matched on all three resolved keys plus the
            // IsDeleted flag.
            _result = _result + objStockInfo.Load
            (info => info.Part.PartKey == iPartNumber && info.StockArea.StockAreaKey == iStockArea && info.StockLocation.StockLocationKey == iLocation && info.IsDeleted == 0);
            // The child applet opens only when the combined result is a success with data. It
            // receives just the stock information key, and SystemPopupClosed is passed as its
            // close callback.
            if (_result.IsSuccess && !(_result.IsNoDataFound))
            {
                iStockInformationKey = objStockInfo.StockInformationKey;

                {
                    _result = _result + base.CallChildApplet("Welririx.Inventory.Transactions.ReserveTransactionLookupApplet", SystemPopupClosed, new object[] { iStockInformationKey });
                }
            }
            return _result;
        }

        /// <summary>
        /// Validates and saves the adjustment held in CompList, then moves to the post-add page. If
        /// the component is missing, it does nothing and returns success. The method is re-entered
        /// from RunTheAdjustmentAgain once a unit cost has been chosen, and on that pass the
        /// UnitCostProvided state read below is expected to be true.
        /// </summary>
        public Result SaveAdjustment()
        {
            Result _result = Result.Success;
            IStockAdjustmentTransaction adjustmentTransaction = (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);
            if (adjustmentTransaction != null)
            {
                // Before each LoadByID the deleted flag is set to 0, so only non-deleted rows are
                // loaded. The loaded area object is assigned to the stock information and to its
                // location before those are loaded, so both loads work against the same area.
                adjustmentTransaction.StockArea.IsDeleted = 0;
                _result = adjustmentTransaction.StockArea.LoadByID();
                adjustmentTransaction.StockInformation.StockArea = adjustmentTransaction.StockArea;
                adjustmentTransaction.StockInformation.StockLocation.IsDeleted = 0;
                adjustmentTransaction.StockInformation.StockLocation.StockArea = adjustmentTransaction.StockArea;
                _result = _result + adjustmentTransaction.StockInformation.StockLocation.LoadByID();
                adjustmentTransaction.StockInformation.Part.IsDeleted = 0;
                _result = _result + adjustmentTransaction.StockInformation.Part.LoadByID();
                adjustmentTransaction.StockInformation.IsDeleted = 0;
                _result = _result + adjustmentTransaction.StockInformation.LoadByID();

                // A no-data outcome from any of the four loads shows the NoAreaPartLoc message on
                // the part number field, and nothing is saved. The message key is replaced with
                // its localized text when one exists.
                if (_result.IsNoDataFound)
                {

                    string key = "NoAreaPartLoc"; base.LoadLocalString(ref key, key);
                    base.SetValidationMessage("ebPartNumber", key);

                }
                else
                {
                    // Checks run in this order: area access, page controls, child applets, then
                    // the location rule. A failure in page controls or child applets returns
                    // without any message set in this method.
                    if (HaveStockAreaAccRight(adjustmentTransaction.StockInformation.StockArea.StockAreaKey))
                    {
                        if (ValidatePageControls())
                        {
                            _result = _result + base.ValidateChildApplets();
                            // The save goes ahead only when the combined result is a success with
                            // Information severity. A success at any other severity stops here.
                            if (_result.IsSuccess && _result.Severity == ResultSeverity.Information)
                            {
                                bool isValid = true;
                                // For areas flagged LocationsRequired, a null, empty or
                                // whitespace-only location name blocks the save and sets a message
                                // on the location field.
                                if (adjustmentTransaction.StockArea.LocationsRequired)
                                {
                                    string locationName = adjustmentTransaction.StockInformation.StockLocation.LocationName;
                                    if ((locationName == null) || (locationName.Trim().Length == 0))
                                    {
                                        string key = "LocationRequired";
                                        base.LoadLocalString(ref key, key);
                                        base.SetValidationMessage("ebLocationName", key);
                                        isValid = false;
                                    }
                                }

                                // The cast expects a bool stored under UnitCostProvided. That
                                // value tells AddAdjustment whether a unit cost has already been
                                // supplied through the modal flow.
                                bool UnitCostProvided = (bool)GetStateValue("UnitCostProvided");

                                if (isValid == true)
                                {
                                    try
                                    {
                                        string transactionName = "SaveAdjustment";
                                        adjustmentTransaction.BeginTransaction(transactionName);
                                        // Set so that the save also processes the component's
                                        // child collections recursively within the named
                                        // transaction.
                                        adjustmentTransaction.ProcessCollectionsRecursively = true;

                                        decimal dAvgCost = 0;
                                        decimal dAreaAvgCost = 0;
                                        decimal dLastRecdCost = 0;

                                        // AddAdjustment fills the three cost values through ref
                                        // parameters. They are saved to state before the success
                                        // check, so the ProvideUnitCost flow can read AvgCost,
                                        // AreaAvgCost and LastRecdCost even when this call fails.
                                        _result = adjustmentTransaction.AddAdjustment(UnitCostProvided, ref dAvgCost, ref dAreaAvgCost, ref dLastRecdCost);
                                        SaveStateValue("AvgCost", dAvgCost);
                                        SaveStateValue("AreaAvgCost", dAreaAvgCost);
                                        SaveStateValue("LastRecdCost", dLastRecdCost);

                                        if (_result.IsSuccess)
                                        {
                                            // The commit's result is combined with the earlier
                                            // success, and only a successful commit leads on to
                                            // the post-add state and the page change.
                                            _result = _result + adjustmentTransaction.CommitTransaction(transactionName);

                                            if (_result.IsSuccess)
                                            {
                                                // These state values are written for
                                                // PostAddTransaction.aspx, which is opened next
                                                // through SetViewPage.
                                                SaveStateValue("TransactionType", "Adjustment");
                                                SaveStateValue("TransactionNumber", adjustmentTransaction.TransactionNumber);
                                                SaveStateValue("Quantity", adjustmentTransaction.Quantity.ToString());

                                                _result = _result + base.SetViewPage(PagePath + "/PostAddTransaction.aspx");
                                            }

                                        }
                                        else
                                        {
                                            // On failure the named transaction is rolled back
                                            // first, and the result code then selects the user
                                            // response. The rollback result is combined into
                                            // _result before the code is tested.
                                            _result = _result + adjustmentTransaction.RollBackTransaction(transactionName);

                                            if (_result.Code == 67890)
                                            {
                                                // This assignment replaces _result with the
                                                // AddCommand result. The code tests that follow
                                                // therefore look at the command's result rather than
                                                // the failed save.
                                                _result = base.Page.AddCommand(new CmdSetValidationMsg("ebPartNumber", "This Part is not stored in this location"));
                                            }
                                            // Code 67997 leads into the unit-cost choice. It first
                                            // finds the part's last received cost in this stock
                                            // area, then opens ProvideUnitCost.aspx as a 460 by
                                            // 336 modal.
                                            if (_result.Code == 67997)
                                            {
                                                decimal dAreaLastRecdCost = 0;

                                                // The part and area keys are inserted into the query
                                                // text. Rows come back newest LSTRECDDT first, so
                                                // the first row in that order with a non-empty
                                                // LSTRECDCST supplies the area's last received cost.
                                                string sqlLastCost = "select LSTRECDCST, LSTRECDDT from Inventory.PRTSTK where PRTKEY=" + adjustmentTransaction.StockInformation.Part.PartKey
                                                    + " and STKAREAKEY=" + adjustmentTransaction.StockArea.StockAreaKey
                                                    + " and DELETED=0 order by LSTRECDDT desc";
                                                Result lastCostResult = DataServices.ExecSQL(CurrentUser.GetProvider(), sqlLastCost, null, out DataSet dsLastCost);

                                                if (lastCostResult.IsSuccess)
                                                {
                                                    // If the query fails, returns no rows, or every row
                                                    // has an empty cost, dAreaLastRecdCost stays 0. That
                                                    // 0 is what gets stored for the ALRCVD option.
                                                    if (dsLastCost.Tables[0].Rows.Count > 0)
                                                    {
                                                        foreach (System.Data.DataRow row in dsLastCost.Tables[0].Rows)
                                                        {
                                                            if (row["LSTRECDCST"].ToString() != "")
                                                            {
                                                                dAreaLastRecdCost = (decimal)row["LSTRECDCST"];
                                                                break;
                                                            }
                                                        }

                                                    }
                                                }

                                                SaveStateValue("AreaLastRecdCost", dAreaLastRecdCost);
                                                _result = base.OpenModalWindow(PagePath + "/ProvideUnitCost.aspx", 460, 336, "Choose an option");
                                            }
                                            else if (_result.Code == 67996)
                                            {

                                                // The localized NoAdjustmentReqd text is shown in a
                                                // message box, and the box's result replaces
                                                // _result.
                                                string key = "NoAdjustmentReqd"; _result = _result + base.LoadLocalString(ref key, "NoAdjustmentReqd"); _result = base.OpenMessageBox(key);


                                            }
                                            else if (_result.Code == 1078999)
                                            {
                                                // For this code and for 1254990 and 1254995, the
                                                // description carried by the failed result is shown
                                                // as it is. QuantitiesNotMatch and
                                                // TrackedPartsRequired use localized text instead.
                                                _result = base.OpenMessageBox(_result.Description);
                                            }
                                            else if (_result.Code == 1254996)
                                            {
                                                string key = "QuantitiesNotMatch"; base.LoadLocalString(ref key, key);
                                                _result = base.OpenMessageBox(key);
                                            }
                                            else if (_result.Code == 1254994)
                                            {
                                                string key = "TrackedPartsRequired"; base.LoadLocalString(ref key, key);
                                                _result = base.OpenMessageBox(key);
                                            }
                                            else if (_result.Code == 1254990)
                                            {
                                                _result = base.OpenMessageBox(_result.Description);
                                            }
                                            else if (_result.Code == 1254995)
                                            {
                                                _result = base.OpenMessageBox(_result.Description);
                                            }

                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                        // Any exception after the transaction begins is shown in
                                        // an error box and then rolled back. That rollback call
                                        // passes no transaction name, unlike the other paths.
                                        base.OpenErrorBox(ex);

                                        _result = _result + adjustmentTransaction.RollBackTransaction();
                                    }
                                }
                            }

                        }
                    }

                    else
                    {

                        // When the user lacks access to the area, a localized message box is
                        // shown. Its result is not added to _result.
                        string key = "NoStockAreaAccess"; base.LoadLocalString(ref key, key);
                        base.OpenMessageBox(key);
                    }
                }
            }
            return _result;
        }

        /// <summary>
        /// Sets the adjustment quantity to the entered Quantity minus the existing total for the
        /// resolved stock information record. For example, Quantity 10 with an existing total of 7
        /// gives 3, which goes both to AdjustmentQuantity and to ebAdjustmentQty.
        /// </summary>
        public Result GetTheAdjustedQty()
        {
            Result _result = Result.Success;

            int iStockInfoID = 0;
            double dCurrentQty = 0d;
            double dGppExistingQty = 0d;
            double dAdjustedExistingQty = 0d;

            IStockAdjustmentTransaction adjTrans = (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);
            if (adjTrans != null)
            {
                adjTrans.StockArea.IsDeleted = 0;
                _result = adjTrans.StockArea.LoadByID();
                // The location's area is given the area code taken from the adjustment's area, and
                // that area object is loaded. After that the location is loaded.
                adjTrans.StockInformation.StockLocation.StockArea.StockArea = adjTrans.StockArea.StockArea;
                adjTrans.StockInformation.StockLocation.StockArea.IsDeleted = 0;
                _result = _result + adjTrans.StockInformation.StockLocation.StockArea.LoadByID();
                adjTrans.StockInformation.StockLocation.IsDeleted = 0;
                _result = _result + adjTrans.StockInformation.StockLocation.LoadByID();
                adjTrans.StockInformation.Part.IsDeleted = 0;
                _result = _result + adjTrans.StockInformation.Part.LoadByID();
                adjTrans.StockInformation.IsDeleted = 0;
                _result = _result + adjTrans.StockInformation.LoadByID();

                // The quantities are read only when every load succeeded. If they were not,
                // iStockInfoID stays 0, and the block below leaves both the component and the
                // control unchanged.
                if (_result.IsSuccess)
                {
                    iStockInfoID = adjTrans.StockInformation.StockInformationKey;
                    dCurrentQty = adjTrans.Quantity;
                    dGppExistingQty = adjTrans.GetExistingTotalQty(iStockInfoID);                    
                }
            }

            // When nothing was loaded, both operands are 0, and the difference goes unused because
            // iStockInfoID is still 0.
            dAdjustedExistingQty = dCurrentQty - dGppExistingQty;
            if (iStockInfoID != 0)
            {
                IStockAdjustmentTransaction adjustTrans = (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);
                adjustTrans.AdjustmentQuantity = dAdjustedExistingQty;
                // The updated component is stored back under the same key, so later reads from
                // CompList see the new AdjustmentQuantity.
                CompList[m_ADJ_TRANSACTION] = adjustTrans;                

                _result = base.SetControlValue("ebAdjustmentQty", dAdjustedExistingQty);
            }

            return _result;
        }

        /// <summary>
        /// Works out the same difference as GetTheAdjustedQty from explicit part, area and location
        /// text, using a newly created stock information component. It writes the value only to
        /// ebAdjustmentQty, not to the adjustment's AdjustmentQuantity. If any of the three
        /// arguments is null or empty, nothing happens and success is returned.
        /// </summary>
        public Result SetAdjustmentQty(string PartNumber, string StkArea, string StkLoc)
        {
            Result _result = Result.Success;

            double dCurrentQty = 0d;
            double dGppExistingQty = 0d;
            double dAdjustedExistingQty = 0d;

            int iStockInfoID = 0;

            if (PartNumber != null && PartNumber.Length > 0 && StkArea != null && StkArea.Length > 0 && StkLoc != null && StkLoc.Length > 0)
            {
                IStockInformation stockInformation = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, CurrentUser);
                if (stockInformation != null)
                {
                    // The area, location and part are each identified by code or name before
                    // LoadByID. The location is tied to the loaded area object, so the name is
                    // looked up within that area.
                    stockInformation.StockArea.StockArea = StkArea;
                    stockInformation.StockArea.IsDeleted = 0;
                    _result = stockInformation.StockArea.LoadByID();
                    if (StkLoc != null && StkLoc.Length > 0)
                    {
                        stockInformation.StockLocation.LocationName = StkLoc;
                        stockInformation.StockLocation.StockArea = stockInformation.StockArea;
                        stockInformation.StockLocation.IsDeleted = 0;
                        _result = _result + stockInformation.StockLocation.LoadByID();
                    }
                    stockInformation.Part.PartNumber = PartNumber;
                    stockInformation.Part.IsDeleted = 0;
                    _result = _result + stockInformation.Part.LoadByID();
                    stockInformation.IsDeleted = 0;
                    _result = _result + stockInformation.LoadByID();
                    if (_result.IsSuccess)
                    {
                        // A successful load that found no data puts a fixed message on the part
                        // number field instead of a quantity.
                        if (!_result.IsNoDataFound)
                        {
                            IStockAdjustmentTransaction adjTrans = (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);
                            if (adjTrans != null)
                            {
                                iStockInfoID = stockInformation.StockInformationKey;
                                dCurrentQty = adjTrans.Quantity;
                                dGppExistingQty = adjTrans.GetExistingTotalQty(iStockInfoID);
                                // For example, with Quantity 4 and an existing total of 9 the
                                // control shows -5. The difference can be negative.
                                dAdjustedExistingQty = dCurrentQty - dGppExistingQty;

                                _result = base.SetControlValue("ebAdjustmentQty", dAdjustedExistingQty);
                            }
                        }
                        else
                        {
                            _result = base.Page.AddCommand(new CmdSetValidationMsg("ebPartNumber", "This Part is not stored in this location"));
                        }
                    }
                }                
            }
            return _result;
        }

        /// <summary>
        /// Enables the manual unit cost box only when the SPCY option is selected; any other option
        /// disables it. The same SPCY value later makes RunTheAdjustmentAgain use the typed cost.
        /// </summary>
        public Result OnRadioSelected()
        {
            Result _result = Result.Success;

            if ((GetControlValue("rbUnitCost")).ToString() == "SPCY")
            {
                base.EnableControl("ebUnitCost", true);
            }
            else
            {
                base.EnableControl("ebUnitCost", false);
            }

            return _result;
        }

        /// <summary>
        /// Stores the chosen option, the typed cost and the flag UnitCostProvided = true, then
        /// closes the modal. RunTheAdjustmentAgain is named as the method to follow, and
        /// SaveAdjustment reads the flag when it runs again.
        /// </summary>
        public Result ContinueWithUnitCost()
        {
            SaveStateValue("UnitCostType", GetControlValue("rbUnitCost"));
            SaveStateValue("UnitCostValue", GetControlValue("ebUnitCost"));
            SaveStateValue("UnitCostProvided", true);

            return base.CloseModalView("RunTheAdjustmentAgain");
        }

        /// <summary>
        /// Chooses a unit cost based on the option saved from the modal, puts it on the adjustment,
        /// and runs SaveAdjustment again.
        /// </summary>
        public Result RunTheAdjustmentAgain()
        {
            Result _result = Result.Success;
            decimal unitcost = 0;

            // Each option reads the state value that the earlier steps saved: AVG, AAVG and LRCVD
            // read the costs returned by AddAdjustment, ALRCVD reads the queried area cost, and
            // SPCY reads the typed value. An unmatched option leaves the cost at 0. The parsing
            // happens before the try block, so text that decimal.Parse rejects is not caught here.
            switch ((GetStateValue("UnitCostType")).ToString())
            {
                case "AVG":
                    unitcost = decimal.Parse((GetStateValue("AvgCost")).ToString());
                    break;
                case "AAVG":
                    unitcost = decimal.Parse((GetStateValue("AreaAvgCost")).ToString());
                    break;
                case "LRCVD":
                    unitcost = decimal.Parse((GetStateValue("LastRecdCost")).ToString());
                    break;
                case "ALRCVD":
                    unitcost = decimal.Parse((GetStateValue("AreaLastRecdCost")).ToString());
                    break;
                case "SPCY":
                    unitcost = decimal.Parse((GetStateValue("UnitCostValue")).ToString());
                    break;
            }
            try
            {
                IStockAdjustmentTransaction adjustTrans = (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);

                // A missing component leaves the cost unset, but SaveAdjustment is still called,
                // and it returns success in that case.
                if (adjustTrans != null)
                {
                    adjustTrans.UnitCost = unitcost;
                }
            }
            catch(Exception ex)
            {
                base.OpenErrorBox(ex);
            }
            // SaveAdjustment runs even when setting the cost threw, because the catch only shows
            // the error box.
            _result = SaveAdjustment();
            return _result;
        }
	}
}
