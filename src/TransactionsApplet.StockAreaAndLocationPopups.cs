/*
 * Runs the stock area and stock location popups on the transactions applet and writes their
 * results back into the form. Each Open method reads current edit box values and calls a child
 * applet, registering a Closed method as the callback that receives what the popup returns. On
 * issue, return-from-issue and adjustment pages, a new area or location then triggers
 * SetUnitsOfIssue or SetAdjustmentQty to refresh part details and quantities. LocationPopupClosed
 * also copies the chosen location name onto the transaction component in CompList for the current
 * transaction type. OpenReserveTransaction resolves area, part, location and stock information
 * keys before opening a reserve lookup.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Encryption;
using Welririx.Core.UserInterface;
using Welririx.DataFilterRules.Component;
using Welririx.Inventory;
using Welririx.Inventory.Setup;
using Welririx.SharedLib;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.IDF;
using Welririx.UI.WebControls;
using Solmeto.Component;

namespace Welririx.Inventory.Transactions
{
    public partial class TransactionsApplet : TransactionBaseApplet
    {
        #region Methods - OpenStockAreaPopup
        /// <summary>
        /// Opens the StockAreaPopup, passing in a value (if there is one in the target control).
        /// </summary>
        public Result OpenStockAreaOnlyPopup()
        {
            // The destination-free stock area value is looked up with GetControlValueContaining
            // and converted to a string before being handed to the popup as its only argument.
            object sValue = GetControlValueContaining("ebStockArea");
            // StockAreaPopupOnlyClosed is the callback, and unlike StockAreaPopupClosed it only
            // fills ebStockArea without refreshing unit of issue or quantities.
            return CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", new EventDelegate(StockAreaPopupOnlyClosed), new object[] { Converter.CastToString(sValue) });
        }
        /// <summary>
        /// Smart Controller Ajax Method to update the Part Location Quantity Display close pop up window
        /// </summary>
        public Result StockAreaPopupOnlyClosed(params object[] info)
        {
            Result stResult = Result.Success;
            // A Boolean first element is skipped, so only a non-Boolean value is written into
            // ebStockArea; a null or empty info leaves the control alone and the method still
            // returns Success.
            if (info != null && info.Length > 0 && !(info[0] is Boolean))
            {
                string sStockArea = info[0].ToString();

                // Save the value to the control
                stResult = SetControlValue("ebStockArea", sStockArea);
            }
            // Returns the SetControlValue result when a value was written, otherwise the initial
            // Success.
            return stResult;
        }
        #endregion Methods - OpenStockAreaPopup

        #region Methods - OpenStockAreaDestPopup
        /// <summary>
        /// Opens the StockAreaDestPopup, passing in a value (if there is one in the target control).
        /// </summary>
        public Result OpenStockAreaDestPopup()
        {
            // Same pattern as the source stock area popup, but reads the destination area box so
            // the popup opens on the current destination value.
            object sValue = GetControlValueContaining("ebDestStockArea");
            // The same StockAreaPopupApplet is reused; only the callback differs, which routes the
            // chosen area into ebDestStockArea instead of ebStockArea.
            return CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", new EventDelegate(StockAreaPopupDestClosed), new object[] { Converter.CastToString(sValue) });
        }
        /// <summary>
        /// Smart Controller Ajax Method to update the Part Location Quantity Display close pop up window
        /// </summary>
        public Result StockAreaPopupDestClosed(params object[] info)
        {
            Result stResult = Result.Success;
            // Same guard as the source callback: Boolean or missing results leave ebDestStockArea
            // unchanged.
            if (info != null && info.Length > 0 && !(info[0] is Boolean))
            {
                string sStockArea = info[0].ToString();

                // Save the value to the control
                stResult = SetControlValue("ebDestStockArea", sStockArea);
            }
            return stResult;
        }
        #endregion


        #region Methods - OpenStockAreaPopup
        /// <summary>
        /// Opens the StockAreaPopup, passing in a value (if there is one in the target control).
        /// </summary>
        public Result OpenStockAreaPopup()
        {
            // Reads ebStockArea with GetControlValue rather than GetControlValueContaining, then
            // passes it as the popup's single argument.
            string sValue = Converter.CastToString(GetControlValue("ebStockArea"));
            return CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", new EventDelegate(StockAreaPopupClosed), new object[] { sValue });
        }
        /// <summary>
        /// Smart Controller Ajax Method to update the Part Location Quantity Display close pop up window
        /// </summary>
        public Result StockAreaPopupClosed(params object[] info)
        {
            Result stResult = Result.Success;
            if (info != null && info.Length > 0 && !(info[0] is Boolean))
            {
                string sStockArea = info[0].ToString();
                try
                {
                    // PageViewer decides which follow-up refresh runs after the area changes;
                    // exceptions here, including ToString on a null value, are caught below and
                    // shown with OpenErrorBox.
                    string sPageViewer = GetStateValue("PageViewer").ToString();

                    // Save the value to the control
                    stResult = SetControlValue("ebStockArea", sStockArea);

                    // Part number and location come from the current form, so the refresh combines
                    // the newly chosen area with the part and location already entered.
                    string sPartNumber = GetControlValue("ebPartNumber").ToString();
                    string sLocationName = GetControlValue("ebLocationName").ToString();
                    string sPartDescription = GetControlValue("ebPartDescription").ToString();

                    // Issue and return-from-issue pages reload description, unit of issue and
                    // QtyPerUOI; the adjustment page goes through SetAdjustmentQty; any other page
                    // only gets the stock area set.
                    if (sPageViewer == "IssueTransactionSetup" || sPageViewer == "ReturnFromIssueTransactionSetup")
                    {
                        // stResult is overwritten here, so the SetControlValue result above is
                        // replaced by this call's result.
                        stResult = SetUnitsOfIssue(sPartNumber, sStockArea, sLocationName);
                    }
                    else if (sPageViewer == "AdjustmentTransactionSetup")
                    {
                        stResult = SetAdjustmentQty(sPartNumber, sStockArea, sLocationName);
                    }
                }
                catch (Exception e)
                {
                    // Errors are shown to the user rather than returned; stResult keeps whatever
                    // value it held when the exception was thrown.
                    OpenErrorBox(e);
                }

            }
            return stResult;
        }
        #endregion

        #region Methods - OpenLocationPopup
        /// <summary>
        /// Opens the LocationPopup, passing in a value (if there is one in the target control).
        /// </summary>
        public Result OpenLocationPopup()
        {
            // Stays Success unless CallChildApplet returns something else; an exception before the
            // call leaves it at Success.
            Result stResult = Result.Success;

            try
            {
                string StkArea = null;
                string StkLoc = null;
                // VContext.SourceID names the control that raised the request: the destination
                // location box sends the destination area and location, any other source sends the
                // source pair.
                if (this.VContext.SourceID.ToString() == "ebDestLocationName")
                {
                    // The as string cast yields null when the control value isn't a string, so the
                    // popup can receive null area or location arguments.
                    StkArea = GetControlValue("ebDestStockArea") as string;
                    StkLoc = GetControlValue("ebDestLocationName") as string;
                }
                else
                {
                    StkArea = GetControlValue("ebStockArea") as string;
                    StkLoc = GetControlValue("ebLocationName") as string;
                }
                // The part number is sent in both cases, since source and destination share the
                // same part.
                string Part = GetControlValue("ebPartNumber") as string;

                // Arguments go to the child in order: stock area, location, part number and a
                // caption string; LocationPopupClosed receives the result.
                stResult = CallChildApplet("Welririx.Inventory.Transactions.ShowAreaPartLocationApplet", new Welririx.UI.Web.Events.EventDelegate(this.LocationPopupClosed), StkArea, StkLoc, Part, "Stock Location Popup");
            }
            catch (Exception e)
            {
                // Any failure building the arguments or opening the child is shown through
                // OpenErrorBox and the method still returns stResult.
                OpenErrorBox(e);
            }

            return stResult;
        }
        /// <summary>
        /// Smart Controller Ajax Method to handle what is returned from the child applet.
        /// </summary>
        public Result LocationPopupClosed(params object[] info)
        {
            // Returned unchanged when the popup sends anything other than a GridState or selects
            // no rows.
            Result stResult = Result.Success;
            // Only a GridState result is handled; Boolean or other values from the child leave the
            // form untouched.
            if ((info != null) && (info.Length > 0) && (info[0] is Welririx.UI.Web.Controls.GridState))
            {
                Welririx.UI.Web.Controls.GridState gsResults = info[0] as Welririx.UI.Web.Controls.GridState;
                // With no selected rows nothing is written and no refresh runs.
                if (gsResults != null && gsResults.SelectedRows.Count > 0)
                {
                    try
                    {
                        // Declared outside the loop so that, after it, they hold the last selected
                        // row's values for the refresh calls below.
                        string sPartNumber = null;
                        string sStockArea = null;
                        string sLocation = null;
                        string sDescription = null;

                        // PageViewer is read once before the loop; it picks the refresh step that
                        // runs after all rows are applied.
                        string sPageViewer = GetStateValue("PageViewer").ToString();

                        // Each selected row writes the same controls, so with several rows the
                        // last one wins; for rows at locations A-01 then B-02 the boxes end on
                        // B-02.
                        foreach (Welririx.UI.Web.Controls.GridState.GridRow row in gsResults.SelectedRows)
                        {
                            // SourceID is the control that opened the popup, so every row is
                            // routed to the destination or source boxes the same way.
                            if (this.VContext.SourceID.ToString() == "ebDestLocationName")
                            {
                                // Cells are keyed by dotted StockInformation field paths; ToString
                                // on a null cell value throws and is caught below.
                                sLocation = (row.Cells["StockInformation.StockLocation.LocationName"].Value).ToString();
                                // stResult is reassigned by every SetControlValue, so only the
                                // last assignment in the loop survives.
                                stResult = SetControlValue("ebDestLocationName", sLocation);

                                sStockArea = (row.Cells["StockInformation.StockArea.StockArea"]).Value.ToString();
                                stResult = SetControlValue("ebDestStockArea", sStockArea);

                                //to support retaining the location name when originally selecting the destination stock area 
                                string transactionType = this.GetStateValue("TransactionType").ToString();
                                // For transfers the selected name is also stored on the transfer
                                // component's destination stocked part, so the record carries it
                                // alongside the edit box.
                                if (transactionType == "TFR")
                                {
                                    //call the component to get the transaction record.
                                    ITransferTransaction _tfr_Transaction = (ITransferTransaction)CompList.GetByID(m_TFR_TRANSACTION);
                                    // The transfer component is fetched from CompList by
                                    // m_TFR_TRANSACTION; a failed cast or null entry throws into
                                    // the catch.
                                    _tfr_Transaction.DestinationStockedPart.StockLocation.LocationName = sLocation;
                                }
                            }
                            else
                            {
                                // For the source side the location name is copied to the
                                // transaction component matching the current TransactionType code.
                                sLocation = (row.Cells["StockInformation.StockLocation.LocationName"].Value).ToString();
                                string transactionType = this.GetStateValue("TransactionType").ToString();
                                // Each case fetches its component from CompList by its own ID
                                // field; codes not listed here only update the edit boxes.
                                switch (transactionType)
                                {
                                    case "ISS":
                                        //call the component to get the transaction record.
                                        IIssueTransaction issue_Transaction = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
                                        issue_Transaction.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "RFI":
                                        //call the component to get the transaction record.
                                        IReturnFromIssueTransaction rfitrans = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
                                        rfitrans.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "REC":
                                        //call the component to get the transaction record.
                                        IReceiptTransaction rec_trans = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);
                                        rec_trans.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "RTV":
                                        //call the component to get the transaction record.
                                        IReturnToVendorTransaction rtvtrans = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
                                        rtvtrans.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "RES":
                                        //call the component to get the transaction record.
                                        IPartReserveTransaction partrestrans = (IPartReserveTransaction)CompList.GetByID(m_RES_TRANSACTION);
                                        partrestrans.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "RFR":
                                        //call the component to get the transaction record.
                                        IReturnFromReserveTransaction rfrtrans = (IReturnFromReserveTransaction)CompList.GetByID(m_RFR_TRANSACTION);
                                        rfrtrans.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "ADJ":
                                        //call the component to get the transaction record.
                                        IStockAdjustmentTransaction adjtrans = (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);
                                        adjtrans.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "ASS":
                                        //call the component to get the transaction record.
                                        IAssembleTransaction assemble = (IAssembleTransaction)CompList.GetByID(m_ASS_TRANSACTION);
                                        assemble.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "DIS":
                                        //call the component to get the transaction record.
                                        IDisassembleTransaction disassemble = (IDisassembleTransaction)CompList.GetByID(m_DIS_TRANSACTION);
                                        disassemble.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    case "CAD":
                                        //call the component to get the transaction record.
                                        IAverageCostAdjustmentTransaction cost_Adjustment = (IAverageCostAdjustmentTransaction)CompList.GetByID(m_CAD_TRANSACTION);
                                        cost_Adjustment.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    // RFD writes to the component stored under m_RTV_TRANSACTION,
                                    // through the same interface the RTV case uses.
                                    case "RFD":
                                        //call the component to get the transaction record.
                                        IReturnToVendorTransaction rtv_Transaction = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
                                        rtv_Transaction.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                    // On the source side a transfer updates StockInformation's
                                    // location, while the destination branch above updates
                                    // DestinationStockedPart.
                                    case "TFR":
                                        //call the component to get the transaction record.
                                        ITransferTransaction tfr_Transaction = (ITransferTransaction)CompList.GetByID(m_TFR_TRANSACTION);
                                        tfr_Transaction.StockInformation.StockLocation.LocationName = sLocation;
                                        break;
                                }

                                // The stock area is written after the component update, taken from
                                // the same row as the location.
                                sStockArea = (row.Cells["StockInformation.StockArea.StockArea"].Value).ToString();
                                stResult = SetControlValue("ebStockArea", sStockArea);
                            }


                            // Part number and description are written for both source and
                            // destination selections.
                            sPartNumber = (row.Cells["StockInformation.Part.PartNumber"].Value).ToString();
                            stResult = SetControlValue("ebPartNumber", sPartNumber);

                            sDescription = (row.Cells["StockInformation.Part.Description"].Value).ToString();
                            stResult = SetControlValue("ebPartDescription", sDescription);
                        }

                        // Runs once after the loop with the last row's part, area and location.
                        if (sPageViewer == "IssueTransactionSetup" || sPageViewer == "ReturnFromIssueTransactionSetup")
                        {
                            stResult = SetUnitsOfIssue(sPartNumber, sStockArea, sLocation);
                        }
                        else if (sPageViewer == "AdjustmentTransactionSetup")
                        {
                            stResult = SetAdjustmentQty(sPartNumber, sStockArea, sLocation);
                        }

                    }
                    catch (Exception e)
                    {
                        // An exception from any row stops the loop there; earlier rows' control
                        // writes remain.
                        OpenErrorBox(e);
                    }

                }
            }
            return stResult;
        }
        #endregion OpenLocationPopup

        #region Methods for all applets using SetUnitsOfIssue method
        /// <summary>
        /// Set the Unit of Issue.
        /// </summary>
        public Result SetUnitsOfIssue(string PartNumber, string StkArea, string StkLoc)
        {
            // Stays Success when the inputs are incomplete, because the fallback call's result is
            // not assigned.
            Result stResult = Result.Success;
            // Part number and stock area must be non-empty, but the location only has to be
            // non-null, so an empty location name still reaches the lookup.
            if (PartNumber != null && PartNumber.Length > 0
                && StkArea != null && StkArea.Length > 0
                && StkLoc != null)
            {
                // Create a Part Location Info component.
                IStockInformation stockInfo = (IStockInformation)ServerApplication.NewComponent(
                    "Welririx.Inventory.StockInformation",
                    null,
                    CurrentUser);

                // Without a component nothing is loaded and Success is returned.
                if (stockInfo != null)
                {
                    stockInfo.Part.PartNumber = PartNumber;
                    stockInfo.Part.IsDeleted = 0;
                    // Each piece gets its key field and IsDeleted = 0 before its LoadByID; this
                    // first result starts the running total.
                    stResult = stockInfo.Part.LoadByID();
                    stockInfo.StockArea.StockArea = StkArea;
                    stockInfo.StockArea.IsDeleted = 0;
                    // Later load results are added with += so the single IsSuccess check below
                    // covers the part, area, location and stock information loads.
                    stResult += stockInfo.StockArea.LoadByID();

                    //opms673295 13 / 12 / 2011
                    //Purpose: previously the filter was set to load any stock area location based on the part number and name only but changed
                    //to load based on the part number, stock area number and stock location name. 
                    stockInfo.StockLocation.LocationName = StkLoc;
                    // Binding the location to the loaded area object makes the location load use
                    // the area as well as the name.
                    stockInfo.StockLocation.StockArea = stockInfo.StockArea;
                    stockInfo.StockLocation.IsDeleted = 0;
                    stResult += stockInfo.StockLocation.LoadByID();

                    stockInfo.IsDeleted = 0;
                    // The stock information record is loaded last, after its part, area and
                    // location components have been filled.
                    stResult += stockInfo.LoadByID();

                    // Description, unit of issue and QtyPerUOI are only updated when the combined
                    // result succeeds; otherwise the form keeps its old values.
                    if (stResult.IsSuccess)
                    {
                        // Set the Part Description
                        EditBox ebPartDesc = FindControl<EditBox>("ebPartDescription");
                        // When the edit box exists as a control it is set directly; otherwise the
                        // value goes through SetControlValue.
                        if (ebPartDesc != null)
                        {
                            ebPartDesc.Text = stockInfo.Part.Description;
                        }
                        else
                        {
                            stResult = SetControlValue("ebPartDescription", stockInfo.Part.Description);
                        }

                        // Set the unit of issue.
                        EditBox ebUnitOfIssue = FindControl<EditBox>("ebUnitOfIssue");
                        // Same direct-or-SetControlValue choice as for the description.
                        if (ebUnitOfIssue != null)
                        {
                            // The issue unit of measure code from the loaded stock information is
                            // shown.
                            ebUnitOfIssue.Text = stockInfo.IssueUnitOfMeasure.Code;
                        }
                        else
                        {
                            stResult = SetControlValue("ebUnitOfIssue", stockInfo.IssueUnitOfMeasure.Code);
                        }

                        // Save the UOI conversion, so I don't have to make another request to the server to get it
                        // when doing the calculations for qty requested.
                        SaveStateValue("QtyPerUOI", stockInfo.QuantityPerUOI);
                    }
                }
            }
            else
            {
                // Default the part description from the part number.
                OnLoadPartNumber();
            }
            // On the fallback path this is still Success, whatever OnLoadPartNumber returned.
            return stResult;
        }
        #endregion


        #region Methods for all applets using OnLoadUnitOfIssue method to set the unit of issue.
        /// <summary>
        /// Set the Unit of Issue.
        /// </summary>
        public Result OnLoadUnitOfIssue()
        {
            // Returned as Success when the part number control has no value.
            Result stResult = Result.Success;

            Object oPartNumber = GetControlValue("ebPartNumber");
            // Only a null part number skips the refresh; an empty one still reaches
            // SetUnitsOfIssue, which then falls back to OnLoadPartNumber.
            if (oPartNumber != null)
            {
                string sPartNumber = oPartNumber.ToString();
                // Area and location are read with ToString, so a null control value throws here.
                string sStockArea = GetControlValue("ebStockArea").ToString();
                string sLocation = GetControlValue("ebLocationName").ToString();
                // The refresh result becomes this method's result.
                stResult = SetUnitsOfIssue(sPartNumber, sStockArea, sLocation);
            }
            return stResult;
        }
        #endregion


        #region Methods for all applets using OnLoadPartNumber method.
        /// <summary>
        /// Loads the description of the entered part number into the part description control.
        /// </summary>
        public Result OnLoadPartNumber()
        {
            // Success is the starting value, so the load result can be added to it with +=.
            Result stResult = Result.Success;

            string sPartNumber = GetControlValue("ebPartNumber").ToString();
            // Starts empty so the description box is cleared when the part number is blank, the
            // component is missing or no part is found.
            string sPartDesc = "";

            // The catalog component is created by type name through NewComponent.
            IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
            // A blank part number skips the load entirely.
            if (part != null && sPartNumber.Length > 0)
            {
                part.PartNumber = sPartNumber;
                // The load result is added onto the initial Success.
                stResult += part.Load();
                // A load that succeeds but finds no data leaves the description empty.
                if (stResult.IsSuccess && !stResult.IsNoDataFound)
                {
                    sPartDesc = part.Description;
                }
            }
            // Always writes the description box, and its result replaces the load result.
            stResult = SetControlValue("ebPartDescription", sPartDesc);
            return stResult;
        }
        #endregion

        #region validates the number of parts per cost of issue transactions.
        /// <summary>
        /// Validate the number of parts based on a cost of issue transations
        /// </summary>
        public Result ValidatePartsCost()
        {
            // Returned as Success when any of the three inputs is blank or the component can't be
            // created.
            Result stResult = Result.Success;
            string sPartNumber = GetControlValue("ebPartNumber").ToString();
            string sStockArea = GetControlValue("ebStockArea").ToString();
            string sLocationName = GetControlValue("ebLocationName").ToString();

            // Unlike SetUnitsOfIssue, the location name must be non-empty here as well.
            if (sPartNumber != null && sPartNumber.Length > 0
                && sStockArea != null && sStockArea.Length > 0
                && sLocationName != null && sLocationName.Length > 0)
            {

                IStockInformation stockInfo = (IStockInformation)ServerApplication.NewComponent(
                    "Welririx.Inventory.StockInformation",
                    null,
                    CurrentUser);

                if (stockInfo != null)
                {
                    stockInfo.Part.IsDeleted = 0;
                    stockInfo.Part.PartNumber = sPartNumber;
                    // The part, area and location load results are not kept; only the final stock
                    // information load decides whether the count is written.
                    stockInfo.Part.LoadByID();

                    stockInfo.StockArea.IsDeleted = 0;
                    stockInfo.StockArea.StockArea = sStockArea;
                    stockInfo.StockArea.LoadByID();

                    stockInfo.StockLocation.IsDeleted = 0;
                    stockInfo.StockLocation.LocationName = sLocationName;
                    stockInfo.StockLocation.StockArea = stockInfo.StockArea;
                    stockInfo.StockLocation.LoadByID();

                    stockInfo.IsDeleted = 0;
                    // This load's result becomes the method's result unless the control write
                    // replaces it.
                    stResult = stockInfo.LoadByID();
                    if (stResult.IsSuccess)
                    {
                        double numberParts = 0;
                        //call the component to get the transaction record.
                        IIssueTransaction issue_Trans = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
                        // Without an issue transaction component in CompList nothing is written
                        // and the load result is returned.
                        if (issue_Trans != null)
                        {
                            // Parts issued equals transaction quantity times parts per unit of
                            // issue; a quantity of 3 with QuantityPerUOI 12 writes 36 to
                            // ebPartsIssued.
                            numberParts = issue_Trans.Quantity * stockInfo.QuantityPerUOI;
                            stResult = SetControlValue("ebPartsIssued", numberParts);
                        }
                    }
                }
            }
            return stResult;
        }
        #endregion

        #region Reserve Transaction

        /// <summary>
        /// Turns the entered stock area, part number and location into a stock information key and
        /// opens the reserve transaction lookup for it.
        /// </summary>
        public Result OpenReserveTransaction()
        {
            Result stResult = Result.Success;

            // Each key defaults to 1 and keeps that value when its input is blank or its lookup
            // finds nothing, so later queries use key 1 for that part.
            int iStockArea = 1;
            int iPartNumber = 1;
            int iLocation = 1;
            int iStockInformation = 1;

            // The three inputs are read with GetControlValueContaining and converted to strings.
            string sStockArea = Converter.CastToString(GetControlValueContaining("ebStockArea"));
            string sPartNumber = Converter.CastToString(GetControlValueContaining("ebPartNumber"));
            string sLocation = Converter.CastToString(GetControlValueContaining("ebLocationName"));

            // Check the stock area.
            if (sStockArea.Length > 0)
            {
                IStockArea stockArea = NewComponent<IStockArea>();
                // Matches the stock area by name among records with IsDeleted == 0; the result is
                // added to the running stResult.
                stResult += stockArea.Load<IStockArea>(area => area.StockArea == sStockArea && area.IsDeleted == 0);
                // A key is taken only when the accumulated result is successful and the lookup
                // found data.
                if (stResult.IsSuccess && !stResult.IsNoDataFound)
                {
                    iStockArea = stockArea.StockAreaKey;
                }
            }

            // Check the part number.
            if (sPartNumber.Length > 0)
            {
                IPartCatalog partCatalog = NewComponent<IPartCatalog>();
                // The part is matched by number among records with IsDeleted == 0.
                stResult += partCatalog.Load<IPartCatalog>(part => part.PartNumber == sPartNumber && part.IsDeleted == 0);
                if (stResult.IsSuccess && !stResult.IsNoDataFound)
                {
                    iPartNumber = partCatalog.PartKey;
                }
            }

            // Check the location.
            sLocation = string.IsNullOrEmpty(sLocation) ? " " : sLocation;
            // A blank location was turned into a single space just above, so the location query
            // always runs with a non-empty name.
            IStockLocation stockLoc = NewComponent<IStockLocation>();
            // The location is matched by the resolved area key and name, so it depends on the
            // stock area step above.
            stResult += stockLoc.Load<IStockLocation>(location => location.StockArea.StockAreaKey == iStockArea && location.LocationName == sLocation && location.IsDeleted == 0);
            if (stResult.IsSuccess && !stResult.IsNoDataFound)
            {
                iLocation = stockLoc.StockLocationKey;
            }

            // Check the stock information.
            IStockInformation stockInfo = NewComponent<IStockInformation>();
            // The stock information row must match all three resolved keys and not be deleted.
            stResult += stockInfo.Load<IStockInformation>(info => info.Part.PartKey == iPartNumber && info.StockArea.StockAreaKey == iStockArea
                && info.StockLocation.StockLocationKey == iLocation && info.IsDeleted == 0);
            // The lookup opens only when a stock information record was found; otherwise no popup
            // appears and the accumulated result is returned.
            if (stResult.IsSuccess && !stResult.IsNoDataFound)
            {
                iStockInformation = stockInfo.StockInformationKey;

                // Passes only the stock information key to the lookup;
                // OnReserveTransactionSelected receives its result.
                stResult = CallChildApplet("Welririx.Inventory.Transactions.ReserveTransactionLookupApplet"
                    , new EventDelegate(OnReserveTransactionSelected), iStockInformation);
            }

            // Returns the CallChildApplet result when the lookup opened, otherwise the accumulated
            // load results.
            return stResult;
        }

        #endregion Reserve Transaction
    }
}
