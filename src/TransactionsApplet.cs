/*
 * Sets up and tears down the transaction applet's page state and saves issue transactions.
 * InitialLoad checks the view page name and fills message labels from state values that earlier
 * steps saved, such as QtyAvailable and TransactionNumber written by SaveIssueReturnFromPrompt.
 * SetDefaultValues and CleanUpStateSettings reset and remove those state keys. SaveIssue checks
 * the requisition fields with ValidateRequisition_IssueTransaction before calling
 * SaveIssueReturnFromPrompt. That method reloads the stock records, validates, and runs AddIssue
 * inside the AddIssTran transaction. It then either records material usage and shows the post
 * page, or closes back to the applet that opened it.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Filter;
using Welririx.Inventory.MaterialsManagement;
using Welririx.UI.Utility;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Inventory.Stores;
using Welririx.WorkManagement;
using Welririx.BusinessFactor;
using Welririx.CommonSearch;
using Welririx.CRM;
using Welririx.FinancialManagement;
using Welririx.Core.DAO;

namespace Welririx.Inventory.Transactions
{
    public partial class TransactionsApplet : Welririx.Inventory.Transactions.TransactionBaseApplet
    {
        /// <summary>
        /// Runs the base load first, then fills in whichever page VContext.Page.ViewPage names.
        /// Only the block whose page name matches does anything. Each block expects its state
        /// values and controls to exist; a null value or missing control throws, and the catch
        /// turns that into an error box. The result from the base load, or the latest step, is
        /// still returned.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result l_resInitialLoad = Result.Success;

            try
            {
                l_resInitialLoad = base.InitialLoad();

                //Post Transaction message
                if (VContext.Page.ViewPage == "PostAddTransaction.aspx")
                {
                    // The post page shows the transaction number twice, in ttFinishMsg and
                    // ttTranNumber, at different label indexes, plus the transaction type. Both
                    // values come from the save methods.
                    TextTemplate l_ttMessagePost = (TextTemplate)FindControl("ttFinishMsg");
                    l_ttMessagePost.Labels[0].Text = GetStateValue("TransactionNumber").ToString();
                    TextTemplate l_ttMessageTranNo = (TextTemplate)FindControl("ttTranNumber");
                    l_ttMessageTranNo.Labels[1].Text = GetStateValue("TransactionNumber").ToString();
                    TextTemplate l_ttMessageTranType = (TextTemplate)FindControl("ttTranType");
                    l_ttMessageTranType.Labels[1].Text = GetStateValue("TransactionType").ToString();

                    TextTemplate l_ttMessageTranQty = (TextTemplate)FindControl("ttTranQty");
                    // Quantity is cast with (string), so it must be stored as a string;
                    // SaveIssueReturnFromPrompt stores it via ToString. A null Quantity switches
                    // the label to Adjusted Cost and shows NewUnitCost when present. With neither
                    // value, the label is left as designed.
                    if (((string)(GetStateValue("Quantity"))) == null)
                    {
                        string l_sAdjustedCost = GetStateValue("NewUnitCost") != null ? GetStateValue("NewUnitCost").ToString() : null;
                        if (l_sAdjustedCost != null)
                        {
                            l_ttMessageTranQty.Labels[0].Text = "Adjusted Cost : ";
                            l_ttMessageTranQty.Labels[1].Text = l_sAdjustedCost;
                        }
                    }
                    else
                    {
                        l_ttMessageTranQty.Labels[1].Text = GetStateValue("Quantity").ToString();
                    }

                    // Adds the serial and lot number boxes for any tracked parts captured during
                    // the transaction.
                    DisplayPostTranForTrackedParts();
                }

                //Transfer Qty message
                if (VContext.Page.ViewPage == "QtyNotEnoughTransfer.aspx")
                {
                    TextTemplate l_ttAvailableTFR = (TextTemplate)FindControl("ttAvailableTFR");
                    // QtyAvailable is the amount AddIssue reported, saved before the success check
                    // so these pages can show it.
                    l_ttAvailableTFR.Labels[1].Text = GetStateValue("QtyAvailable").ToString();
                }

                //Issue message
                if (VContext.Page.ViewPage == "QtyNotEnough.aspx")
                {
                    TextTemplate l_ttAvailableISS = (TextTemplate)FindControl("ttAvailableISS");
                    l_ttAvailableISS.Labels[1].Text = GetStateValue("QtyAvailable").ToString();
                    // PartsUOM is the issue unit of measure code saved alongside QtyAvailable.
                    l_ttAvailableISS.Labels[2].Text = GetStateValue("PartsUOM").ToString();
                }

                //Reserve Qty message
                if (VContext.Page.ViewPage == "QtyNotEnoughReserve.aspx")
                {
                    TextTemplate l_ttAvailableRES = (TextTemplate)FindControl("ttAvailableRES");
                    l_ttAvailableRES.Labels[1].Text = GetStateValue("QtyAvailable").ToString();
                    // When nothing is available, the whole message template is hidden.
                    // QtyAvailable must parse as a double: 0 or -2 hides it, while 0.5 shows it.
                    if (double.Parse(GetStateValue("QtyAvailable").ToString()) <= 0.0)
                    {
                        l_ttAvailableRES.Visible = false;
                    }
                }

                //Issue from Reserve view
                if (VContext.Page.ViewPage == "IssueFromReserve.aspx")
                {
                    TextTemplate l_ttIssueRES = (TextTemplate)FindControl("ttIssueRES");
                    l_ttIssueRES.Labels[1].Text = GetStateValue("QtyAvailable").ToString();
                    if (double.Parse(GetStateValue("QtyAvailable").ToString()) <= 0.0)
                    {
                        l_ttIssueRES.Visible = false;
                    }
                }

                //Issue for Reserve view
                if (VContext.Page.ViewPage == "IssueForReserve.aspx")
                {
                    TextTemplate l_ttIssueMoreRES = (TextTemplate)FindControl("ttIssueMoreRES");
                    l_ttIssueMoreRES.Labels[1].Text = GetStateValue("QtyAvailable").ToString();
                    if (double.Parse(GetStateValue("QtyAvailable").ToString()) <= 0.0)
                    {
                        l_ttIssueMoreRES.Visible = false;
                    }
                }

                if (VContext.Page.ViewPage == "ProvideUnitCost.aspx")
                {
                    // Each localized cost string takes the matching cost as its format argument
                    // and becomes the text of a fixed radio choice. The order is 0 average, 1 area
                    // average, 2 last received, 3 area last received, so the page must define the
                    // four choices in that order.
                    string l_sAve = "AdjustmentAveCost";
                    LoadLocalString(ref l_sAve, l_sAve, GetStateValue("AvgCost").ToString());

                    string l_sArea = "AdjustmentAreaAveCost";
                    LoadLocalString(ref l_sArea, l_sArea, GetStateValue("AreaAvgCost").ToString());

                    string l_sLast = "AdjustmentLastCost";
                    LoadLocalString(ref l_sLast, l_sLast, GetStateValue("LastRecdCost").ToString());

                    string l_sAreaLast = "AdjustmentAreaLastCost";
                    LoadLocalString(ref l_sAreaLast, l_sAreaLast, GetStateValue("AreaLastRecdCost").ToString());

                    RadioButtonArray l_rbUnitCost = FindControl("rbUnitCost") as RadioButtonArray;
                    l_rbUnitCost.Choices[0].DisplayText = l_sAve;
                    l_rbUnitCost.Choices[1].DisplayText  = l_sArea;
                    l_rbUnitCost.Choices[2].DisplayText = l_sLast;
                    l_rbUnitCost.Choices[3].DisplayText = l_sAreaLast;
                }

                if (VContext.Page.ViewPage == "QtyMoreForRFI.aspx" || VContext.Page.ViewPage == "QtyMoreForRFR.aspx")
                {
                    TextTemplate l_ttQtyISSRFR = (TextTemplate)FindControl("ttOriginalQty");
                    l_ttQtyISSRFR.Labels[1].Text = GetStateValue("OriginalQty").ToString();
                    l_ttQtyISSRFR.Labels[2].Text = GetStateValue("PartsUOM").ToString();
                }

                //QtyNotEnoughForReturn message
                if (VContext.Page.ViewPage == "QtyNotEnoughForReturn.aspx")
                {
                    TextTemplate l_ttAvailableReturn = (TextTemplate)FindControl("ttQtyOnHand");
                    l_ttAvailableReturn.Labels[1].Text = GetStateValue("QtyAvailable").ToString();
                }

                //Direct Shipment for Reserve view
                if (VContext.Page.ViewPage == "QtyMoreForRFD.aspx")
                {
                    TextTemplate l_ttIssueMoreRFD = (TextTemplate)FindControl("ttDirShipQty");
                    l_ttIssueMoreRFD.Labels[1].Text = GetStateValue("QtyAvailable").ToString();
                }

                //Assemble Kit Part Information
                if (VContext.Page.ViewPage == "AssembleKitParts.aspx")
                {
                    // The kit part tree is populated first. The info panel is swapped in and the
                    // tab titled only when that succeeds, and the swap's result then replaces the
                    // population result.
                    l_resInitialLoad = PopulateChildNodes("Root");

                    if (l_resInitialLoad.IsSuccess)
                    {
                        l_resInitialLoad = SwapView("UserControlContainer1", (PagePath + "/AssembleKitPartsInfoPanel.ascx"));
                        l_resInitialLoad += SetViewTabTitle("Assemble Kit Parts");
                    }
                }

                //Disassemble Kit Part Information
                if (VContext.Page.ViewPage == "DisassembleKitParts.aspx")
                {
                    // Same sequence for disassembly, using the disassemble tree and panel.
                    l_resInitialLoad = PopulateChildNodesForDisassemble("Root");

                    if (l_resInitialLoad.IsSuccess)
                    {
                        l_resInitialLoad = SwapView("UserControlContainer1", (PagePath + "/DisassembleKitPartsInfoPanel.ascx"));
                        l_resInitialLoad += SetViewTabTitle("Disassemble Kit Parts");
                    }
                }

                //Return From Issue Transaction Setup
                if (VContext.Page.ViewPage == "ReturnFromIssueTransactionSetup.aspx")
                {
                    // FromResourceUsage is unboxed directly, so it must have been stored as a
                    // bool; SetDefaultValues stores false.
                    bool l_bFromResourceUsage = (bool)GetStateValue("FromResourceUsage");
                                        
                    if (l_bFromResourceUsage)
                    {
                        //To display StockArea, StockLocation and Units Of Issue
                        IReturnFromIssueTransaction l_IReturnFromIssueTransaction = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
                        // For resource-usage launches, the units of issue are set from the part,
                        // stock area and location already on the return-from-issue component.
                        l_resInitialLoad = SetUnitsOfIssue(l_IReturnFromIssueTransaction.Part.PartNumber, l_IReturnFromIssueTransaction.StockArea.StockArea, l_IReturnFromIssueTransaction.StockInformation.StockLocation.LocationName);

                        EditBox ebPartNumber = FindControl("ebPartNumber") as EditBox;

                        if (ebPartNumber != null)
                        {
                            ebPartNumber.Enabled = false;
                        }

                        // The issue transaction number box is also locked when an issue number
                        // above 1 was passed in. The ebPartNumber variable is reused for that box.
                        int l_iIssueNumber = (int)GetStateValue("MatCostIssueTransactionNumber");
                        if (l_iIssueNumber > 1)
                        {
                            ebPartNumber = FindControl("ebIssTransNumber") as EditBox;
                            if (ebPartNumber != null)
                            {
                                ebPartNumber.Enabled = false;
                            }
                        }
                    }
                }

                //Issue Transaction Setup
                if (VContext.Page.ViewPage == "IssueTransactionSetup.aspx")
                {
                    bool l_bFromResourceUsage = (bool)GetStateValue("FromResourceUsage");                    

                    string l_sResourcesUsageName = (string)GetStateValue("ResourcesUsageName");

                    // Launches from the stock area manager keep the part, work order, group
                    // project and service request fields editable; other resource-usage launches
                    // lock them.
                    if (l_bFromResourceUsage && l_sResourcesUsageName != "Welririx.ResourcesManager.StockAreaManager")
                    {
                        EditBox ebPartNumber = FindControl("ebPartNumber") as EditBox;
                        if (ebPartNumber != null)
                        {
                            ebPartNumber.Enabled = false;
                        }

                        EditBox ebWorkOrderNumber = FindControl("ebWorkOrderNumber") as EditBox;
                        if (ebWorkOrderNumber != null)
                        {
                            ebWorkOrderNumber.Enabled = false;
                        }

                        EditBox ebGroupProjectNumber = FindControl("ebGroupProjectNumber") as EditBox;
                        if (ebGroupProjectNumber != null)
                        {
                            ebGroupProjectNumber.Enabled = false;
                        }

                        EditBox ebServiceNumber = FindControl("ebServiceNumber") as EditBox;
                        if (ebServiceNumber != null)
                        {
                            ebServiceNumber.Enabled = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return l_resInitialLoad;
        }

        /// <summary>
        /// Resets the applet's state keys to null, false or 0 before the base defaults run. This
        /// gives later direct casts, such as (bool) on IssueQtySpecified and FromResourceUsage or
        /// (int) on MatCostIssueTransactionNumber, a value to read.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result l_resSetDefValues = Result.Success;

            try
            {
                SaveStateValue("TransactionType", null);
                SaveStateValue("TransactionNumber", null);
                SaveStateValue("Quantity", null);
                SaveStateValue("QuantityAvailable", null);
                SaveStateValue("PartKey", null);
                SaveStateValue("StockInformationKey", null);
                SaveStateValue("ReserveQtySpecified", false);
                SaveStateValue("IssueQtySpecified", false);
                SaveStateValue("UnitCostProvided", false);
                SaveStateValue("AvgCost", null);
                SaveStateValue("AreaAvgCost", null);
                SaveStateValue("LastRecdCost", null);
                SaveStateValue("AreaLastRecdCost", null);
                SaveStateValue("UnitCostType", null);
                SaveStateValue("UnitCostValue", null);
                SaveStateValue("OriginalQty", null);
                SaveStateValue("QtyPerUOI", null);
                SaveStateValue("CurrPage", null);

                SaveStateValue("FromResourceUsage", false);
                SaveStateValue("MatCostIssueTransactionNumber", 0);
                SaveStateValue("ParentAppletID", null);
                SaveStateValue("CheckIssuesMatCost",null);

               SaveStateValue("IsFromWorkOrder", false);
               SaveStateValue("IsFromGroupProject", false);
               SaveStateValue("IsFromServiceRequest", false);
               SaveStateValue("IsFromResourcesManager", false);
               SaveStateValue("ResourcesUsageName", null);
            
               l_resSetDefValues = base.SetDefaultValues();;
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return l_resSetDefValues;
        }

        /// <summary>
        /// Clears every key this applet and its pop-ups use after the base cleanup, including the
        /// kit tables and the three tracked-part Hashtables. A new state key saved anywhere in this
        /// applet needs a matching ClearStateValue here to be removed.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("TransactionType");
            ClearStateValue("TransactionNumber");
            ClearStateValue("Quantity");
            ClearStateValue("QuantityAvailable");
            ClearStateValue("PartKey");
            ClearStateValue("PartNumber");
            ClearStateValue("StockArea");
            ClearStateValue("StockLocation");
            ClearStateValue("StockInformationKey");
            ClearStateValue("ReserveQtySpecified");
            ClearStateValue("IssueQtySpecified");
            ClearStateValue("UnitCostProvided");
            ClearStateValue("AvgCost");
            ClearStateValue("AreaAvgCost");
            ClearStateValue("LastRecdCost");
            ClearStateValue("AreaLastRecdCost");
            ClearStateValue("UnitCostType");
            ClearStateValue("UnitCostValue");
            ClearStateValue("OriginalQty");
            ClearStateValue("QtyPerUOI");
            ClearStateValue("QtyAvailable");
            ClearStateValue("oKitStockInfo");
            ClearStateValue("oKitPartQty");
            ClearStateValue("oKitQtySpecified");
            ClearStateValue("AssembleQty");
            ClearStateValue("DisassembleQty");
            ClearStateValue("CurrPage");
            ClearStateValue("ReverseTransactionNumber");
            ClearStateValue("NewUnitCost");
            ClearStateValue("SubPartNumber");

            ClearStateValue("FromResourceUsage");
            ClearStateValue("MatCostIssueTransactionNumber");
            ClearStateValue("ParentAppletID");
            ClearStateValue("CheckIssuesMatCost");

            ClearStateValue("IsFromWorkOrder");
            ClearStateValue("IsFromGroupProject");
            ClearStateValue("IsFromServiceRequest");
            ClearStateValue("IsFromResourcesManager");
            ClearStateValue("PartsUOM");
            ClearStateValue("ResourcesUsageName");
            ClearStateValue("SV_TrackedParts");
            ClearStateValue("SV_ASSEMBLEDTRACKEDPARTS");
            ClearStateValue("SV_DISASSEMBLETRACKEDPARTS");
            ClearStateValue("SV_PopupCount");
        }

        #region "Validate Issue Transaction's Requisition"
        /// <summary>
        /// Checks that a requisition and line item typed on an issue form point to a suitable
        /// inventory issue line for the same part. The outcome is in bValid and sErrorMsg. The
        /// returned Result covers only the line item load, and sErrorMsgIsPrompt is false on every
        /// path.
        /// </summary>
        public Result ValidateRequisition_IssueTransaction(int intRequisitionNum, int intLineItem, string sPartNumber, 
                                        out bool bValid, out string sErrorMsg, out bool sErrorMsgIsPrompt)
        {
            Result res = Result.Success;

            // A requisition of 0 is treated as 1, and requisition 1 with line item 0 skips the
            // check and stays valid.
            intRequisitionNum = (intRequisitionNum == 0) ? 1 : intRequisitionNum;
            ILineItemSingle li = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");
            bValid = true;
            sErrorMsg = "";
            sErrorMsgIsPrompt = false;

            if (intRequisitionNum > 1 || intLineItem != 0)
            {
                if (intRequisitionNum > 1 && intLineItem > 0)
                {
                    li.Requisition.RequisitionKey = intRequisitionNum;
                    li.LineItem = intLineItem;
                    res = li.LoadByID();
                    // A line item that fails to load or is not found gives
                    // InvalidRequisitionLineItem.
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        // only matching 'Inventory Issue' requests.
                        if (li.RequestType == RequisitionRequestType.InventoryIssueRequest)
                        {
                            //Only matching LineItem whose state are 'Pending Approval' and 'Approved' or 'In Filling' or 'Backordered' or 'On Hold'.
                            if (li.Status == RequisitionStatus.PendingApproval || li.Status == RequisitionStatus.Approved || li.Status == RequisitionStatus.Filling 
                                || li.Status == RequisitionStatus.Backordered  || li.Status == RequisitionStatus.OnHold)
                            {
                                // A line item without a part number cannot be matched and is
                                // rejected. Otherwise the part numbers must be equal under the
                                // case-sensitive string comparison.
                                if (li.Part.PartNumber != null && li.Part.PartNumber != "")
                                {
                                    if (sPartNumber != li.Part.PartNumber)
                                    {
                                        bValid = false;
                                        sErrorMsg = LoadLocalString("PartNotMatch");
                                    }
                                }
                                else
                                {
                                    bValid = false;
                                    sErrorMsg = LoadLocalString("RequisitionLIPartRequired");                                    
                                }
                            }
                            else
                            {
                                bValid = false;
                                sErrorMsg = LoadLocalString("InvalidStateForIssueTrans");
                            }
                        }
                        else
                        {
                            bValid = false;
                            sErrorMsg = LoadLocalString("InvalidRequestType");
                        }
                    }
                    else
                    {
                        bValid = false;
                        sErrorMsg = LoadLocalString("InvalidRequisitionLineItem");
                    }
                }
                else
                {
                    bValid = false;
                    sErrorMsg = LoadLocalString("BothRequisitionAndLineItem");
                }
            }

            return res;
        }
        #endregion

        /// <summary>
        /// Entry point for saving an issue. The requisition values are read from the form controls,
        /// not the issue component. Only a valid combination goes on to the actual save; otherwise
        /// the error text is shown in a message box.
        /// </summary>
        public Result SaveIssue()
        {
            Result r_resSaveIssue = Result.Success;
            bool l_bValid = true;
            string l_sErrorMsg;
            bool l_bErrMsgIsPrompt;
            IIssueTransaction l_issue = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
            if (l_issue != null)
            {
                // The component's requisition line item is loaded first. Its result starts the
                // returned Result but does not by itself stop the save.
                r_resSaveIssue = l_issue.RequisitionLineItem.LoadByID();
                int l_iRequisition = Welririx.Core.Converter.CastToInt(GetControlValue("ebRequisition"));
                int l_iRequisitionLineItem = Welririx.Core.Converter.CastToInt(GetControlValue("ebRequisitionLineItem"));
                r_resSaveIssue += ValidateRequisition_IssueTransaction(l_iRequisition, l_iRequisitionLineItem, l_issue.Part.PartNumber, out l_bValid, out l_sErrorMsg, out l_bErrMsgIsPrompt);

                if (l_bValid)
                {       
                    r_resSaveIssue += SaveIssueReturnFromPrompt();
                }
                else
                {
                    r_resSaveIssue += OpenMessageBox(l_sErrorMsg);
                }
            }

            return r_resSaveIssue;
        }

        /// <summary>
        /// Does the actual save. Stock records are reloaded through the issue's own objects in
        /// dependency order, then the access, page, child applet and business checks run. Only when
        /// all of them pass is AddIssue called inside the named transaction AddIssTran. Each path
        /// after BeginTransaction calls either CommitTransaction or RollBackTransaction.
        /// </summary>
        public Result SaveIssueReturnFromPrompt()
        {
            Result r_resSaveIssue = Result.Success;

            IIssueTransaction  l_issue = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
            if (l_issue != null)
            {
                l_issue.StockArea.IsDeleted = 0;
                // The area is loaded first because the location and stock information are pointed
                // at it before their own loads.
                r_resSaveIssue = l_issue.StockArea.LoadByID();

                l_issue.StockInformation.StockArea = l_issue.StockArea;

                l_issue.StockInformation.StockLocation.IsDeleted = 0;
                l_issue.StockInformation.StockLocation.StockArea = l_issue.StockArea;
                r_resSaveIssue += l_issue.StockInformation.StockLocation.LoadByID();

                l_issue.Part.IsDeleted = 0;
                l_issue.StockInformation.Part.IsDeleted = 0;
                // The stock item's part takes the issue's part number, so the stock information
                // load finds the row for this part in this area and location.
                l_issue.StockInformation.Part.PartNumber = l_issue.Part.PartNumber;
                r_resSaveIssue += l_issue.StockInformation.Part.LoadByID();

                l_issue.StockInformation.IsDeleted = 0;
                r_resSaveIssue += l_issue.StockInformation.LoadByID();

                // A no-data result from the combined loads shows NoAreaPartLoc against
                // ebPartNumber and returns before any access or validation check.
                if (r_resSaveIssue.IsNoDataFound)
                {
                    string l_sNoKey = "NoAreaPartLoc";
                    LoadLocalString(ref l_sNoKey, l_sNoKey);
                    SetValidationMessage("ebPartNumber", l_sNoKey);
                    return r_resSaveIssue;
                }

                //Check if the user have stock area access right 
                if (HaveStockAreaAccRight(l_issue.StockArea.StockAreaKey))
                {
                    if (ValidatePageControls())
                    {
                        r_resSaveIssue += ValidateChildApplets();
                        // Continuing needs both IsSuccess and a Success severity, so a result with
                        // any other severity from the child applets stops the save quietly.
                        if (r_resSaveIssue.IsSuccess && r_resSaveIssue.Severity == ResultSeverity.Success)
                        {
                            bool l_bValid = true;
                            // The issue is recorded in the stock item's issue unit of measure.
                            l_issue.UnitOfIssue.Code = l_issue.StockInformation.IssueUnitOfMeasure.Code;

                            //Check if validation for Work Order, Group Project and Service Request is valid
                            int l_iWrkOrdKey = l_issue.WorkOrder.WorkOrderNumber;
                            int l_iGrpPrjKey = l_issue.GroupProject.GroupProjectKey;
                            int l_iSrvRqstKey = l_issue.ServiceRequestNumber.ServiceRequestNumber;

                            // Work order, group project and service request are exclusive: a key
                            // above 1 counts as set, 1 or less as empty, and at most one may be
                            // set. Example: work order 500, group project 0, service request 1
                            // passes. Work order 500 with group project 20 matches none of the
                            // four patterns and shows FillOneBox on GroupBox1.
                            if (!(l_iWrkOrdKey > 1 && l_iGrpPrjKey <= 1 && l_iSrvRqstKey <= 1) &&
                                     !(l_iWrkOrdKey <= 1 && l_iGrpPrjKey > 1 && l_iSrvRqstKey <= 1) &&
                                     !(l_iWrkOrdKey <= 1 && l_iGrpPrjKey <= 1 && l_iSrvRqstKey > 1) &&
                                     !(l_iWrkOrdKey <= 1 && l_iGrpPrjKey <= 1 && l_iSrvRqstKey <= 1)
                                    )
                            {
                                string sErrMsg = "FillOneBox";
                                LoadLocalString(ref sErrMsg, sErrMsg);
                                CmdSetValidationMsg l_cmdSetValidation = new CmdSetValidationMsg("GroupBox1", sErrMsg);
                                Page.AddCommand(l_cmdSetValidation);
                                l_bValid = false;
                            }

                            // When the stock area requires locations, a null, empty or
                            // whitespace-only location name is rejected on ebLocationName.
                            if (l_issue.StockArea.LocationsRequired)
                            {
                                string l_sLocationName = l_issue.StockInformation.StockLocation.LocationName;
                                if (l_sLocationName == null || l_sLocationName.Trim().Length == 0)
                                {
                                    string sNoKey = "LocationRequired";
                                    LoadLocalString(ref sNoKey, sNoKey);
                                    SetValidationMessage("ebLocationName", sNoKey);
                                    l_bValid = false;
                                }
                            }

                            if (l_bValid)
                            {
                                // The requisition check runs only after the earlier checks pass,
                                // so its own messages never stack on theirs.
                                l_bValid = IssueValidForRequisition(l_issue);
                            }

                            if (l_bValid)
                            {
                                try
                                {
                                    // Everything from AddIssue up to the commit runs inside
                                    // AddIssTran, so material usage records are committed or
                                    // rolled back together with the issue.
                                    l_issue.BeginTransaction("AddIssTran");

                                    ((IComponent)l_issue).ProcessCollectionsRecursively = true;
                                    double l_dQtyAvail = 0;
                                    // IssueQtySpecified is unboxed directly and must hold a bool;
                                    // SetDefaultValues sets it to false.
                                    bool l_bIssueQtySpecified = (bool)GetStateValue("IssueQtySpecified");

                                    // AddIssue reports the available quantity through the ref
                                    // argument, whether or not the issue succeeds.
                                    r_resSaveIssue = l_issue.AddIssue(ref l_dQtyAvail, l_bIssueQtySpecified);

                                    // These are saved before the success check because the
                                    // QtyNotEnough page in InitialLoad reads QtyAvailable and
                                    // PartsUOM.
                                    SaveStateValue("QtyAvailable", l_dQtyAvail);
                                    SaveStateValue("PartKey", l_issue.StockInformation.Part.PartKey);
                                    SaveStateValue("PartsUOM", l_issue.StockInformation.IssueUnitOfMeasure.Code);
                                    if (r_resSaveIssue.IsSuccess)
                                    {
                                        // These values feed the labels on the PostAddTransaction
                                        // page.
                                        SaveStateValue("TransactionType", "Issue");
                                        SaveStateValue("TransactionNumber", l_issue.TransactionNumber);
                                        SaveStateValue("Quantity", l_issue.Quantity.ToString());

                                        //Check if Applet is opened from Resources Manager, Issue Screens
                                        bool l_bFromResourceUsage = (bool)GetStateValue("FromResourceUsage");

                                        // Normal launches may add a material usage record and then
                                        // go to the post page. Resource-usage launches commit and
                                        // close back to the parent applet instead.
                                        if(!l_bFromResourceUsage)
                                        {
                                            //Check and create new Material Usages Record
                                            string l_newCost = GetCreateIssueMaterialCostingMethod(l_issue);

                                            // Only the Auto Record costing method adds a usage
                                            // record. It does so for the first of work order,
                                            // group project or service request whose key is above
                                            // 1, checked in that order.
                                            if (l_newCost == "Auto Record")
                                            {
                                                if (l_issue.WorkOrder.WorkOrderNumber > 1)         //Have Work Order
                                                {
                                                    r_resSaveIssue += AddWorkOrderNewMaterialUsageAutoRecord(l_issue);
                                                }
                                                else if (l_issue.GroupProject.GroupProjectKey > 1)    //Have Group Project
                                                {
                                                    r_resSaveIssue += AddGroupProjectNewMaterialUsageAutoRecord(l_issue);
                                                }
                                                else if (l_issue.ServiceRequestNumber.ServiceRequestNumber > 1)    //Have Service Request
                                                {
                                                    r_resSaveIssue += AddServiceRequestNewMaterialUsageAutoRecord(l_issue);
                                                }
                                            }

                                            // A failed usage record rolls back the issue as well,
                                            // and the view page is not changed.
                                            if (r_resSaveIssue.IsSuccess)
                                            {
                                                r_resSaveIssue += l_issue.CommitTransaction("AddIssTran");
                                                if (r_resSaveIssue.IsSuccess)
                                                {
                                                    // The post page is shown only after a successful
                                                    // commit.
                                                    r_resSaveIssue += SetViewPage(PagePath + "/PostAddTransaction.aspx");
                                                }
                                            }
                                            else
                                            {
                                                r_resSaveIssue += l_issue.RollBackTransaction("AddIssTran");
                                            }

                                        }
                                        else
                                        {
                                            r_resSaveIssue += l_issue.CommitTransaction("AddIssTran");
                                            if (r_resSaveIssue.IsSuccess)
                                            {
                                                string l_ParentAppletID = (string)GetStateValue("ParentAppletID");

                                                // The parent applet to notify is chosen in the same
                                                // key-above-1 order, and receives the stock
                                                // information key. With none set, the resources
                                                // manager browser is notified only when a stock area
                                                // name is present.
                                                if (l_issue.WorkOrder.WorkOrderNumber > 1)         //Have Work Order
                                                {
                                                    r_resSaveIssue += CloseModalView(l_ParentAppletID, "Welririx.WorkManagement.WorkOrderCostsAddApplet", "OnSaveCreateIssueTransactionForm", 
                                                        l_issue.StockInformation.StockInformationKey);
                                                }
                                                else if (l_issue.GroupProject.GroupProjectKey > 1)    //Have Group Project
                                                {
                                                    r_resSaveIssue += CloseModalView(l_ParentAppletID, "Welririx.WorkManagement.GroupProjectCostsAddApplet", "OnSaveCreateIssueTransactionForm",
                                                        l_issue.StockInformation.StockInformationKey);
                                                }
                                                else if (l_issue.ServiceRequestNumber.ServiceRequestNumber > 1)    //Have Service Request
                                                {
                                                    r_resSaveIssue += CloseModalView(l_ParentAppletID, "Welririx.CRM.CRMCostsAddApplet", "OnSaveCreateIssueTransactionForm",
                                                         l_issue.StockInformation.StockInformationKey);
                                                }
                                                else
                                                {
                                                    if (l_issue.StockArea.StockArea != null)
                                                    {
                                                        r_resSaveIssue += CloseModalView(l_ParentAppletID, "Welririx.ResourcesManager.ResourcesManagerBrowserApplet", "OnSaveCreateIssueTransactionForm");
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // A failed AddIssue is rolled back before
                                        // ProcessFailedIssueTransaction handles the result.
                                        r_resSaveIssue += l_issue.RollBackTransaction("AddIssTran");
                                        ProcessFailedIssueTransaction(ref r_resSaveIssue);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any exception after BeginTransaction shows an error box and
                                    // rolls back AddIssTran.
                                    OpenErrorBox(e);
                                    r_resSaveIssue += l_issue.RollBackTransaction("AddIssTran");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without access rights to the stock area, only a message box is shown and
                    // nothing is validated or saved.
                    string l_sNoKey = "NoStockAreaAccess";
                    LoadLocalString(ref l_sNoKey, l_sNoKey);
                    OpenMessageBox(l_sNoKey);
                }
            }
            return r_resSaveIssue;
        }
    }
}
