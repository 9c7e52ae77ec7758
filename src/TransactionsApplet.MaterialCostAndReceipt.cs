/*
 * Looks up stock records and maintains issue-related costs and receipts for the inventory
 * transactions applet. When issued material is returned, the work order, group project or service
 * request cost record is reduced or deleted, and a return can be re-saved with its original
 * quantity. Return totals are recalculated from page controls, and receipts are validated and
 * saved. Outcomes are gathered by adding Result objects with +=, so one failed step makes the
 * combined result fail. Page state entries such as IsFromWorkOrder, CheckIssuesMatCost and
 * OriginalQty carry data between requests, and must be saved before these methods read them.
 */
using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Utility;
using Welririx.Core.ComponentServices;
using Welririx.Core.Connection;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Applets;
using Welririx.UI.Web.Search;
using Welririx.UI.Web.Search.Common;
using Welririx.UI.Web.Search.Support;
using Welririx.WorkManagement;
using Welririx.CRM;

namespace Welririx.Inventory.Transactions
{
    public partial class TransactionsApplet : TransactionBaseApplet  
    {
        /// <summary>
        /// Loads the area, the location (unless its key is 1) and the part, then the stock
        /// information row that joins them, and returns that row's key through StkKey. StkKey stays
        /// 0 if the component cannot be created, any load fails, or no row exists. For example,
        /// StkArea 4, StkLoc 1 and StkPrt 9 skip the location load, so the lookup runs with
        /// location key 1 as set.
        /// </summary>
        public Welririx.Core.Result GetStockInformationKey(int StkArea, int StkLoc, int StkPrt, out int StkKey)
        {
            Welririx.Core.Result result = Result.Success;

            int key_StockInformation = 0;
            // If creation yields null, the method returns Success with StkKey 0.
            IStockInformation oStockinformation = (IStockInformation) ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, this.CurrentUser);
            if (oStockinformation != null)
            {
                oStockinformation.StockArea.StockAreaKey = StkArea;
                oStockinformation.StockArea.IsDeleted = 0;
                result = oStockinformation.StockArea.LoadByKey();
                oStockinformation.StockLocation.StockLocationKey = StkLoc;
                // A location key of 1 is assigned but not loaded, so only the area and part are
                // looked up for it.
                if (StkLoc != 1)
                {
                    // The location is bound to the area object loaded above, so its lookup is
                    // scoped to that area.
                    oStockinformation.StockLocation.StockArea = oStockinformation.StockArea;
                    oStockinformation.StockLocation.IsDeleted = 0;
                    result += oStockinformation.StockLocation.LoadByKey();
                }
                oStockinformation.Part.PartKey = StkPrt;
                oStockinformation.Part.IsDeleted = 0;
                result += oStockinformation.Part.LoadByKey();
                oStockinformation.IsDeleted = 0;

                // Must run after the area, location and part are set, because it finds the row by
                // those three.
                result += oStockinformation.LoadByID();
                if (result.IsSuccess)
                {
                    // A load can succeed and still find nothing, so the key is copied only when
                    // data was found.
                    if (result.IsNoDataFound == false)
                    {
                        key_StockInformation = oStockinformation.StockInformationKey;
                    }
                    else
                    {
                        // Replaces the combined result, so the caller gets code 67890 with
                        // Information severity instead of a plain no-data result.
                        result = new Result(67890, ResultSeverity.Information, "This part is not stored in the location specified.");
                    }
                }
            }

            // Assigned in one place so every path sets the out parameter, including the
            // null-component path.
            StkKey = key_StockInformation;
            return result;
        }


        /// <summary>
        /// This method will update or delete a material cost record depending on how the issued parts/materials 
        /// quantity/amount was returned
        /// </summary>
        /// <param name="NumberReturned">The number of parts returned</param>
        /// <param name="matCostUpdateSuccessful">Indicate if updating/deleting the material cost record was successful</param>
        /// <returns>Result</returns>
        public Result UpdateOrDeleteMaterialCostRecord(int TransNumber, double NumberReturned, string sCostingMethod, out bool matCostUpdateSuccessful)
        {
            // Chooses which cost record a return affects. Under "Auto Record" the issue is loaded
            // and its parent picks the record: work order number above 1, work order number 1 with
            // IsFromWorkOrder set, group project key above 1, or service request number above 1.
            // Under "Check Issues" the cost object stored in state is used, and state flags pick
            // its type. Any other costing method returns Success and changes nothing.
            Result result = Result.Success;
            // Stays true unless a helper finds the return exceeds the costed quantity; it is also
            // true when no branch applies or no single cost record is found.
            matCostUpdateSuccessful = true;
            IIssueTransaction iOIssue = (IIssueTransaction) NewComponent("Welririx.Inventory.IssueTransaction");
            int TransactionNumber = 0;

            // The state entry must hold a bool; the unboxing cast throws on anything else.
            bool issuesFromWorkOrder = (bool)GetStateValue("IsFromWorkOrder");

            // Exact, case-sensitive match on the costing method text.
            if (sCostingMethod == "Auto Record")
            {
                bool FromResourceUsage = (bool)GetStateValue("FromResourceUsage");
                if (FromResourceUsage)
                {
                    // A return reached from resource usage uses the issue number saved in state
                    // rather than TransNumber.
                    TransactionNumber = (int)GetStateValue("MatCostIssueTransactionNumber");
                }                
                else
                {
                    TransactionNumber = TransNumber;
                }
                iOIssue.TransactionNumber = TransactionNumber;
                result += iOIssue.LoadByKey();
                if (result.IsSuccess)
                {
                    // The checks run in this order, so an issue with both a work order above 1 and
                    // a group project goes down the work order path.
                    if (iOIssue.WorkOrder.WorkOrderNumber > 1)
                    {
                        IMaterialCostCollection iWOMatCostCol = (IMaterialCostCollection) NewComponent("Welririx.WorkManagement.MaterialCostCollection");
                        if (iWOMatCostCol != null)
                        {
                            iWOMatCostCol.TransactionNumber = TransactionNumber;
                            result += iWOMatCostCol.Load();
                            // Only a collection with exactly one record is changed; zero or
                            // several matches leave everything as it is and
                            // matCostUpdateSuccessful true.
                            if (result.IsSuccess && iWOMatCostCol.Count == 1)
                            {
                                IMaterialCost iOMatCost = (IMaterialCost)iWOMatCostCol[0];
                                result += this.UpdateOrDeleteMaterialCostWorkOrder(NumberReturned,
                                iOIssue, iOMatCost, out matCostUpdateSuccessful);
                            }
                        }
                    }
                    else if (iOIssue.WorkOrder.WorkOrderNumber == 1 && issuesFromWorkOrder)
                    {
                        // Reloads the issue by TransNumber, which can differ from the state number
                        // used above when FromResourceUsage is set.
                        iOIssue.TransactionNumber = TransNumber;
                        result += iOIssue.LoadByKey();
                        if (result.IsSuccess)
                        {
                            // Here the cost object comes from state, not from a collection, and
                            // must be an IMaterialCost for the cast to work.
                            IMaterialCost iOMatCost = (IMaterialCost)GetStateValue("CheckIssuesMatCost");
                            result += this.UpdateOrDeleteMaterialCostWorkOrder(NumberReturned,
                                iOIssue, iOMatCost, out matCostUpdateSuccessful);
                        }
                    }
                    else if (iOIssue.GroupProject.GroupProjectKey > 1)
                    {
                        // Same single-record rule as the work order branch, searched by
                        // transaction number among group project part costs.
                        IGroupProjectPartCostCollection iGPMatCostCol = (IGroupProjectPartCostCollection)NewComponent("Welririx.WorkManagement.GroupProjectPartCostCollection");
                        if (iGPMatCostCol != null)
                        {
                            iGPMatCostCol.TransactionNumber = TransactionNumber;
                            result += iGPMatCostCol.Load();
                            if (result.IsSuccess && iGPMatCostCol.Count == 1)
                            {
                                IGroupProjectPartCost iOGPMatCost = (IGroupProjectPartCost)iGPMatCostCol[0];
                                result += this.UpdateOrDeleteMaterialCostGroupProject(NumberReturned,
                                iOIssue, iOGPMatCost, out matCostUpdateSuccessful);
                            }
                        }
                    }
                    else if (iOIssue.ServiceRequestNumber.ServiceRequestNumber > 1)
                    {
                        // Same single-record rule, searched among service request inspection
                        // costs.
                        IMaterialInspectionCostCollection iSRMatCostCol = (IMaterialInspectionCostCollection)NewComponent("Welririx.CRM.MaterialInspectionCostCollection");
                        if (iSRMatCostCol != null)
                        {
                            iSRMatCostCol.TransactionNumber = TransactionNumber;
                            result += iSRMatCostCol.Load();
                            if (result.IsSuccess && iSRMatCostCol.Count == 1)
                            {
                                IMaterialInspectionCost iOSRMatCost = (IMaterialInspectionCost)iSRMatCostCol[0];
                                result += this.UpdateOrDeleteMaterialCostServiceRequest(NumberReturned,
                                iOIssue, iOSRMatCost, out matCostUpdateSuccessful);
                            }
                        }
                    }
                }
            }
            else if (sCostingMethod == "Check Issues")
            {
                // Check Issues always uses the number passed in, never the one saved in state.
                TransactionNumber = TransNumber;
                iOIssue.TransactionNumber = TransactionNumber;
                result += iOIssue.LoadByKey();
                if (result.IsSuccess)
                {
                    bool issuesFromGroupProject = (bool)GetStateValue("IsFromGroupProject");
                    bool issuesFromSR = (bool)GetStateValue("IsFromServiceRequest");

                    // The flags are tested in order work order, group project, service request,
                    // and the shared state key CheckIssuesMatCost is cast to the type of the first
                    // flag that is set, so it must hold an object of that type.
                    if (issuesFromWorkOrder)
                    {
                        IMaterialCost iOMatCost = (IMaterialCost)GetStateValue("CheckIssuesMatCost");
                        result += this.UpdateOrDeleteMaterialCostWorkOrder(NumberReturned,
                            iOIssue, iOMatCost, out matCostUpdateSuccessful);
                    }
                    else if (issuesFromGroupProject)
                    {
                        IGroupProjectPartCost iOGPMatCost = (IGroupProjectPartCost)GetStateValue("CheckIssuesMatCost");
                        result += this.UpdateOrDeleteMaterialCostGroupProject(NumberReturned,
                            iOIssue, iOGPMatCost, out matCostUpdateSuccessful);
                    }
                    else if (issuesFromSR)
                    {
                        IMaterialInspectionCost iOSRMatCost = (IMaterialInspectionCost)GetStateValue("CheckIssuesMatCost");
                        result += this.UpdateOrDeleteMaterialCostServiceRequest(NumberReturned,
                            iOIssue, iOSRMatCost, out matCostUpdateSuccessful);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This method will update or delete a material cost record depending on how the issued parts/materials 
        /// quantity/amount was returned
        /// </summary>
        /// <param name="issueTransaction">Instance of the associated issue transaction</param>
        /// <param name="NumberReturned">The number of parts returned</param>
        /// <param name="matCostUpdateSuccessful">Indicate if updating/deleting the material cost record was successful</param>
        /// <returns>Result</returns>
        public Result UpdateOrDeleteMaterialCostWorkOrder(double NumberReturned, 
            IIssueTransaction issueTransaction, IMaterialCost materialCost, out bool matCostUpdateSuccessful)
        {

            // Compares the returned quantity with the QuantityUsed on the cost record. Equal
            // deletes the record, a smaller return lowers the quantity and recomputes TotalCost,
            // and a larger return is refused. Each write runs in its own named transaction, which
            // commits on success and rolls back on failure.
            Result result = Result.Success;
            matCostUpdateSuccessful = true;

            double NumRetqty = NumberReturned;
            double NumIssqty = materialCost.QuantityUsed;

            // Exact double comparison: 5 used and 5 returned deletes, while values that differ
            // only by rounding fall to the other branches.
            if (NumIssqty == NumRetqty)
            {
                result += materialCost.BeginTransaction("DeleteMatCost");
                if (result.IsSuccess)
                {
                    result += materialCost.Delete();
                    if (result.IsSuccess)
                    {
                        result += materialCost.CommitTransaction("DeleteMatCost");
                    }
                    else
                    {
                        result += materialCost.RollBackTransaction("DeleteMatCost");
                    }
                }
            }
            else if (NumIssqty > NumRetqty)
            {
                // For example, 10 used and 4 returned leaves 6, and with a unit cost of 2.50
                // TotalCost becomes 15.00.
                double moddedNumIssqty = NumIssqty - NumRetqty;
                materialCost.QuantityUsed = moddedNumIssqty;
                // The issue's unit cost is a decimal, so the remaining double quantity is
                // converted before multiplying.
                materialCost.TotalCost = issueTransaction.UnitCost * Convert.ToDecimal(moddedNumIssqty);
                
                // The fields are already changed in memory, so if BeginTransaction fails the
                // object differs from what is stored.
                result += materialCost.BeginTransaction("UpdateMatCost");
                if (result.IsSuccess)
                {
                    result += materialCost.Update();
                    if (result.IsSuccess)
                    {
                        result += materialCost.CommitTransaction("UpdateMatCost");
                    }
                    else
                    {
                        // Adding the rollback outcome keeps the combined result failed, so the
                        // caller still sees the update error.
                        result += materialCost.RollBackTransaction("UpdateMatCost");
                    }
                }
            }
            else
            {
                matCostUpdateSuccessful = false;
                // For example, returning 12 against 10 costed reads "{12} must not exceed the
                // quantity costed {10}".
                string ErrMessage = "The quantity to be returned {" + NumberReturned + "} must not exceed the quantity costed {" + NumIssqty + "} for this material usage.";
                // Callers learn of this case through matCostUpdateSuccessful; the result carries
                // only the outcome of queuing the message on ebQuantity.
                result += this.Page.AddCommand(new CmdSetValidationMsg("ebQuantity", ErrMessage));
            }

            return result;
        }

        /// <summary>
        /// This method will update or delete a material cost record depending on how the issued parts/materials 
        /// quantity/amount was returned
        /// </summary>
        /// <param name="issueTransaction">Instance of the associated issue transaction</param>
        /// <param name="NumberReturned">The number of parts returned</param>
        /// <param name="matCostUpdateSuccessful">Indicate if updating/deleting the material cost record was successful</param>
        /// <returns>Result</returns>
        public Result UpdateOrDeleteMaterialCostGroupProject(double NumberReturned,
            IIssueTransaction issueTransaction, IGroupProjectPartCost materialCost, out bool matCostUpdateSuccessful)
        {

            // Same quantity rules and transaction steps as UpdateOrDeleteMaterialCostWorkOrder,
            // applied to a group project part cost record; the three helpers hold the same logic
            // and differ only in the record type.
            Result result = Result.Success;
            matCostUpdateSuccessful = true;

            double NumRetqty = NumberReturned;
            double NumIssqty = materialCost.QuantityUsed;

            // A full return removes the group project cost record in a DeleteMatCost transaction.
            if (NumIssqty == NumRetqty)
            {
                result += materialCost.BeginTransaction("DeleteMatCost");
                if (result.IsSuccess)
                {
                    result += materialCost.Delete();
                    if (result.IsSuccess)
                    {
                        result += materialCost.CommitTransaction("DeleteMatCost");
                    }
                    else
                    {
                        result += materialCost.RollBackTransaction("DeleteMatCost");
                    }
                }
            }
            else if (NumIssqty > NumRetqty)
            {
                // A partial return keeps the record with the remaining quantity, priced at the
                // issue's unit cost.
                double moddedNumIssqty = NumIssqty - NumRetqty;
                materialCost.QuantityUsed = moddedNumIssqty;
                materialCost.TotalCost = issueTransaction.UnitCost * Convert.ToDecimal(moddedNumIssqty);

                result += materialCost.BeginTransaction("UpdateMatCost");
                if (result.IsSuccess)
                {
                    result += materialCost.Update();
                    if (result.IsSuccess)
                    {
                        result += materialCost.CommitTransaction("UpdateMatCost");
                    }
                    else
                    {
                        result += materialCost.RollBackTransaction("UpdateMatCost");
                    }
                }
            }
            else
            {
                // A return above the costed quantity writes nothing and flags failure to the
                // caller.
                matCostUpdateSuccessful = false;
                string ErrMessage = "The quantity to be returned {" + NumberReturned + "} must not exceed the quantity costed {" + NumIssqty + "} for this material usage.";
                result += this.Page.AddCommand(new CmdSetValidationMsg("ebQuantity", ErrMessage));
            }

            return result;
        }

        /// <summary>
        /// This method will update or delete a material cost record depending on how the issued parts/materials 
        /// quantity/amount was returned
        /// </summary>
        /// <param name="issueTransaction">Instance of the associated issue transaction</param>
        /// <param name="NumberReturned">The number of parts returned</param>
        /// <param name="matCostUpdateSuccessful">Indicate if updating/deleting the material cost record was successful</param>
        /// <returns>Result</returns>
        public Result UpdateOrDeleteMaterialCostServiceRequest(double NumberReturned,
            IIssueTransaction issueTransaction, IMaterialInspectionCost materialCost, out bool matCostUpdateSuccessful)
        {
            // Same quantity rules and transaction steps as the work order helper, applied to a
            // service request inspection cost record.
            Result result = Result.Success;
            matCostUpdateSuccessful = true;

            double NumRetqty = NumberReturned;
            double NumIssqty = materialCost.QuantityUsed;

            // A full return removes the inspection cost record.
            if (NumIssqty == NumRetqty)
            {
                result += materialCost.BeginTransaction("DeleteMatCost");
                if (result.IsSuccess)
                {
                    result += materialCost.Delete();
                    if (result.IsSuccess)
                    {
                        result += materialCost.CommitTransaction("DeleteMatCost");
                    }
                    else
                    {
                        result += materialCost.RollBackTransaction("DeleteMatCost");
                    }
                }
            }
            else if (NumIssqty > NumRetqty)
            {
                // For example, 8 used and 3 returned leaves 5, with TotalCost set to unit cost
                // times 5.
                double moddedNumIssqty = NumIssqty - NumRetqty;
                materialCost.QuantityUsed = moddedNumIssqty;
                materialCost.TotalCost = issueTransaction.UnitCost * Convert.ToDecimal(moddedNumIssqty);

                result += materialCost.BeginTransaction("UpdateMatCost");
                if (result.IsSuccess)
                {
                    result += materialCost.Update();
                    if (result.IsSuccess)
                    {
                        result += materialCost.CommitTransaction("UpdateMatCost");
                    }
                    else
                    {
                        result += materialCost.RollBackTransaction("UpdateMatCost");
                    }
                }
            }
            else
            {
                // The caller sees this refusal only through matCostUpdateSuccessful being false.
                matCostUpdateSuccessful = false;
                string ErrMessage = "The quantity to be returned {" + NumberReturned + "} must not exceed the quantity costed {" + NumIssqty + "} for this material usage.";
                result += this.Page.AddCommand(new CmdSetValidationMsg("ebQuantity", ErrMessage));
            }

            return result;
        }

        /// <summary>
        /// Passes the name of RunTheIssueReturnAgain, defined below, to CloseModalView.
        /// </summary>
        public Result ReturnOriginalIssueQty()
        {
            return CloseModalView("RunTheIssueReturnAgain");
        }
        /// <summary>
        /// Puts the quantity saved in state as OriginalQty back onto the return-from-issue
        /// component, then saves the return again.
        /// </summary>
        public Result RunTheIssueReturnAgain()
        {
            Result result = Result.Success;
            // The state value is read through its string form and parsed as a double before the
            // component is touched.
            double OriginalQty = double.Parse(GetStateValue("OriginalQty").ToString());
            try
            {
                IReturnFromIssueTransaction rfiTrans = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
                if (rfiTrans != null)
                {
                    rfiTrans.Quantity = OriginalQty;
                }
            }
            catch (Exception ex)
            {
                // An exception while setting the quantity is shown in an error box, and the save
                // below still runs.
                base.OpenErrorBox(ex);
            }
            // The save outcome replaces the initial Success and is what the caller gets.
            result = SaveReturnFromIssue();

            return result;
        }

        /// <summary>
        /// Recomputes the return fields from page controls. The issue named in ebIssTransNumber is
        /// loaded, ebPartsReturned is set to the quantity times the issue's QuantityPerUOI, and
        /// ebTotalCost is set to the issue's unit cost times the quantity.
        /// </summary>
        public Result CalculateTotalCostOfReturn()
        {
            Result result = Result.Success;

            decimal QtyCost = 0;
            double QtyReturned = 0;
            double QtyPerUOI = 1.00;

            IReturnFromIssueTransaction rfiTrans = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);

            if (rfiTrans != null)
            {
                // An issue number of 1 or less skips all work and returns Success.
                int IssueTransNumber = Welririx.Core.Converter.CastToInt(GetControlValue("ebIssTransNumber"));

                if (IssueTransNumber > 1)
                {
                    // Loads the issue through the return component so its unit cost can be read
                    // below.
                    rfiTrans.FromTransactionNumber.TransactionNumber = IssueTransNumber;
                    result += rfiTrans.FromTransactionNumber.LoadByKey();
                    if (result.IsSuccess)
                    {
                        // ebQuantity must hold a numeric value, because double.Parse is applied to
                        // its text.
                        QtyReturned = double.Parse(GetControlValue("ebQuantity").ToString());

                        // A second issue object is loaded only to reach its stock information's
                        // QuantityPerUOI.
                        IIssueTransaction sourceIssueTrans = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
                        sourceIssueTrans.TransactionNumber = IssueTransNumber;
                        result += sourceIssueTrans.LoadByKey();
                        if (result.IsSuccess)
                        {
                            QtyPerUOI = sourceIssueTrans.StockInformation.QuantityPerUOI;
                            // For example, 3 returned with 12 per unit of issue writes 36 to
                            // ebPartsReturned.
                            result = SetControlValue("ebPartsReturned", (QtyPerUOI * QtyReturned));
                        }

                        QtyCost = rfiTrans.FromTransactionNumber.UnitCost;

                        // ebTotalCost is written only when both the unit cost and the quantity are
                        // positive; otherwise it is left as it was.
                        if (QtyCost > 0 && QtyReturned > 0)
                        {
                            // For example, a unit cost of 2.50 and 3 returned gives 7.50.
                            Decimal ReturnPrice = QtyCost * (Decimal)QtyReturned;
                            result = SetControlValue("ebTotalCost", ReturnPrice);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Validates and saves a receipt. It loads the receipt's area, location, part and stock
        /// information, then checks area access, required location, non-negative unit cost, vendor
        /// catalog and purchase order fields. Only when all pass, along with the page and child
        /// applet checks, does it add the receipt in one transaction and move to
        /// PostAddTransaction.aspx. On a failed add it rolls back and turns known result codes into
        /// messages.
        /// </summary>
        public Result SaveReceipt()
        {
            Result result = Result.Success;

            IReceiptTransaction oReceipt = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);

            if (oReceipt != null)
            {
                // makes parent usage correct if the user provides incomplete 
                // info on any section
                oReceipt.StockArea.IsDeleted = 0;
                // Assigning rather than adding starts the combined result fresh for this save.
                result = oReceipt.StockArea.LoadByID();
                oReceipt.StockInformation.StockArea = oReceipt.StockArea;
                oReceipt.StockInformation.IsDeleted = 0;
                oReceipt.StockInformation.StockLocation.IsDeleted = 0;
                oReceipt.StockInformation.StockLocation.StockArea = oReceipt.StockArea;
                // The location is loaded within the receipt's area, which was set on it just
                // above.
                result += oReceipt.StockInformation.StockLocation.LoadByID();

                oReceipt.Part.IsDeleted = 0;
                // The stock information's part is found by the part number the receipt already
                // holds.
                oReceipt.StockInformation.Part.PartNumber =
                            oReceipt.Part.PartNumber;
                oReceipt.StockInformation.Part.IsDeleted = 0;
                result += oReceipt.StockInformation.Part.LoadByID();
                oReceipt.StockInformation.IsDeleted = 0;
                // Must come after the area, location and part are set, because it finds the row by
                // them.
                result += oReceipt.StockInformation.LoadByID();
                // Checked on the combined result of the loads above; when no data is found, only
                // the validation message is set and nothing is saved.
                if (result.IsNoDataFound)
                {
                    string sMsg = "NoAreaPartLoc";
                    LoadLocalString(ref sMsg, sMsg);
                    SetValidationMessage("ebPartNumber", sMsg);
                }
                else
                {
                    // All save checks sit under the access check on the loaded stock area key.
                    if (HaveStockAreaAccRight(oReceipt.StockInformation.StockArea.StockAreaKey))
                    {
                        // Collects every check below; some later checks run only while it is still
                        // true, so only the first of those failures gets a message.
                        bool bCanSave = true;

                        // If Locations are required then do not allow to save
                        // if no location is populated.
                        if (oReceipt.StockArea.LocationsRequired == true)
                        {
                            string strLocName = oReceipt.StockInformation.StockLocation.LocationName;
                            // A null name, an empty name and a whitespace-only name all count as
                            // missing.
                            if ( strLocName == null || strLocName.Trim().Length == 0 )
                            {
                                string strMsg = "LocationRequired";
                                LoadLocalString(ref strMsg, strMsg);
                                SetValidationMessage( "ebLocationName", strMsg);
                                bCanSave = false;
                            }
                        }

                        if (oReceipt.UnitCost < 0)
                        {
                            // The negative cost message is shown only if the location check
                            // passed.
                            if (bCanSave == true)
                            {
                                bCanSave = false;
                                string sMsg = "NegativeUnitCost";
                                result += LoadLocalString(ref sMsg, sMsg);
                                result += SetValidationMessage("ebUnitCost", sMsg);
                            }
                        }

                        // Both values are put on the receipt even when empty, and the vendor
                        // catalog is checked only when one was entered.
                        string vendorCatalog = Converter.CastToString(GetControlValueContaining("ebVendorCatalog"));
                        string vendor = Converter.CastToString(GetControlValueContaining("ebVendor"));

                        oReceipt.VendorCatalog.VendorPartNumber = vendorCatalog;
                        oReceipt.Vendor.Code = vendor;
                        if (vendorCatalog.Length > 0)
                        {
                            bool bVendorCatalogMissing = true;
                            // pick up vendor catalog based on part catalog and vendor.
                            if (oReceipt.Vendor.Code.Length > 0)
                            {
                                result += oReceipt.Vendor.Load();
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    oReceipt.VendorCatalog.VendorPartNumber = vendorCatalog;
                                    oReceipt.VendorCatalog.IsDeleted = 0;
                                    // The catalog entry is found by vendor part number together
                                    // with the loaded vendor's key.
                                    oReceipt.VendorCatalog.Vendor.VendorKey = oReceipt.Vendor.VendorKey;
                                    result += oReceipt.VendorCatalog.LoadByID();
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        bVendorCatalogMissing = false;
                                    }
                                }
                            }
                            if (bVendorCatalogMissing == true)
                            {
                                bCanSave = false;
                                string sMsg = "VendorCatalogDoesNotExist";
                                result += LoadLocalString(ref sMsg, sMsg);
                                result += SetValidationMessage("ebVendorCatalog", sMsg);
                            }
                        }

                        // Empty PO controls leave 0, which the checks below treat as not given.
                        int PurchaseOrder = 0;
                        int POLineItem = 0;
                        int PODelivery = 0;

                        if (GetControlValue("ebPurchaseOrder") != null)
                        {
                            // Each non-null control value must be a boxed int for these casts.
                            PurchaseOrder = (int)GetControlValue("ebPurchaseOrder");
                        }
                        if (GetControlValue("ebPOLineItem") != null)
                        {
                            POLineItem = (int)GetControlValue("ebPOLineItem");
                        }
                        if (GetControlValue("ebPODelivery") != null)
                        {
                            PODelivery = (int)GetControlValue("ebPODelivery");
                        }

                        // PO option selected
                        // validate additional required fields
                        if (PurchaseOrder > 1 && 
                            POLineItem > 0 && 
                            PODelivery > 0)
                        {
                            // Runs only when the PO is above 1 and the line item and delivery are
                            // above 0; the delivery check is skipped once an earlier check has
                            // failed.
                            if (bCanSave && !DoesDeliveryHavePOLineItem(ref oReceipt))
                            {
                                bCanSave = false;
                                string sMsg = "Invalid_Delivery_POLineItem";
                                LoadLocalString(ref sMsg, sMsg);
                                OpenMessageBox(sMsg);
                            }
                            oReceipt.PurchaseOrderItem.LoadByKey();
                            // The PO item's catalog part must match the receipt's part; an empty
                            // catalog part number blocks the save with RequisitionLIPartRequired.
                            if (oReceipt.PurchaseOrderItem.PartCatalog.PartNumber != null && oReceipt.PurchaseOrderItem.PartCatalog.PartNumber !="")
                            {
                                if (oReceipt.StockInformation.Part.PartNumber != oReceipt.PurchaseOrderItem.PartCatalog.PartNumber)
                                {
                                    bCanSave = false;
                                    string sMsg = "POPartNotMatchReceiptPart";
                                    LoadLocalString(ref sMsg, sMsg);
                                    OpenMessageBox(sMsg);
                                }
                            }
                            else
                            {
                                bCanSave = false;
                                string sMsg = "RequisitionLIPartRequired";
                                LoadLocalString(ref sMsg, sMsg);
                                OpenMessageBox(sMsg);
                            }
                        }
                        // check for error, all objects should have values
                        else if (PurchaseOrder > 1 || 
                            POLineItem != 0 || 
                            PODelivery != 0)
                        {
                            bCanSave = false;
                            string sMsg = "PO_POLineItem_Delivery";
                            LoadLocalString(ref sMsg, sMsg);
                            OpenMessageBox(sMsg);
                        }

                        // if all controls are valid then proceed
                        if (bCanSave && result.IsSuccess && ValidatePageControls())
                        {
                            // Child applets are checked only after this applet's own checks pass.
                            result += ValidateChildApplets();

                            // Severity must be exactly Success, so a successful result carrying
                            // any other severity also stops the save.
                            if (result.IsSuccess && result.Severity == ResultSeverity.Success)
                            {
                                try
                                {
                                    string transName = "SaveReceipt";
                                    oReceipt.BeginTransaction(transName);
                                    oReceipt.ProcessCollectionsRecursively = true;
                                    // The add outcome replaces the combined result, so only its
                                    // success decides commit or rollback.
                                    result = oReceipt.AddReceipt();

                                    if (result.IsSuccess)
                                    {
                                        result += oReceipt.CommitTransaction(transName);
                                        if (result.IsSuccess)
                                        {
                                            // Saved before navigation; Quantity is stored as text.
                                            SaveStateValue("TransactionType", "Receipt");
                                            SaveStateValue("TransactionNumber", oReceipt.TransactionNumber);
                                            SaveStateValue("Quantity", oReceipt.Quantity.ToString());
                                            result += base.SetViewPage(PagePath 
                                                + "/PostAddTransaction.aspx");
                                        }
                                    }
                                    else 
                                    {
                                        // After rolling back, the result code is compared with
                                        // each known code in turn, and a match replaces the result
                                        // with the outcome of showing its message.
                                        result += oReceipt.RollBackTransaction(transName);
                                        // Code 67990 is reported on ebUnitCost as a missing unit
                                        // cost or packing slip number.
                                        if (result.Code == 67990)
                                        {
                                            result = Page.AddCommand(
                                                new CmdSetValidationMsg(
                                                "ebUnitCost", 
                                                "UnitCost or Packing Slip Number must be entered"));
                                        }
                                        // Code 67890, the same code GetStockInformationKey returns
                                        // when a part is not stored in the location, is reported
                                        // on ebPartNumber.
                                        if (result.Code == 67890)
                                        {
                                            result = Page.AddCommand(
                                                new CmdSetValidationMsg(
                                                "ebPartNumber", 
                                                "This Part is not stored in this location"));
                                        }
                                        // These codes show the description carried by the result
                                        // itself rather than a localized string.
                                        if (result.Code == 1078999)
                                        {
                                            base.OpenMessageBox(result.Description);
                                        }
                                        if (result.Code == 1254996)
                                        {
                                            string sMsg = "QuantitiesNotMatch";
                                            LoadLocalString(ref sMsg, sMsg);
                                            result = base.OpenMessageBox(sMsg);
                                        }
                                        if (result.Code == 1254994)
                                        {
                                            string sMsg = "TrackedPartsRequired";
                                            LoadLocalString(ref sMsg, sMsg);
                                            result = base.OpenMessageBox(sMsg);
                                        }
                                        if (result.Code == 1254995)
                                        {
                                            result = base.OpenMessageBox(result.Description);
                                        }
                                        // Uses the LoadLocalString overload that returns the text,
                                        // with an empty default.
                                        if (result.Code == 2145999)
                                        {
                                            string sMsg = "VendorRequired";
                                            sMsg = LoadLocalString(sMsg, "");
                                            result = SetValidationMessage("ebVendor", sMsg);
                                        }
                                    }
                                }
                                catch (Exception exp)
                                {
                                    // On an exception the error box is shown, the exception is
                                    // wrapped into the result and the transaction is rolled back
                                    // by the parameterless call.
                                    base.OpenErrorBox(exp);
                                    result += new Result(exp);
                                    result += oReceipt.RollBackTransaction();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without access to the area nothing is saved; the result keeps the load
                        // outcomes and only a message box is shown.
                        string sMsg = "NoStockAreaAccess";
                        LoadLocalString(ref sMsg, sMsg);
                        base.OpenMessageBox(sMsg);
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Applies the same PO rules as SaveReceipt without any UI, returning false with localized
        /// text in sErrorMsg. It also writes the PO key, delivery number and PO item onto oReceipt,
        /// so the receipt is changed even when validation fails.
        /// </summary>
        public bool ValidatePurchaseOrderInformation(ref IReceiptTransaction oReceipt,
            object oPurchaseOrder,
            object POLineItem,
            object PODelivery,
            out string sErrorMsg)
        {
            bool bPass = true;
            sErrorMsg = "";
            int PurchaseOrder = 0;
            int key_BMCPOLineItem = 0;
            int PODeliveryNumber = 0;

            if (oPurchaseOrder != null)
            {
                PurchaseOrder = (int) oPurchaseOrder;
            }
            if (POLineItem != null)
            {
                key_BMCPOLineItem = (int) POLineItem;
            }
            if (PODelivery != null)
            {
                PODeliveryNumber = (int) PODelivery;
            }

            PurchaseOrder = PurchaseOrder == 0 ? 1 : PurchaseOrder;

            // PO option selected
            // validate additional required fields
            if (PurchaseOrder > 1 &&
                key_BMCPOLineItem > 0 &&
                PODeliveryNumber > 0 )
            {
                 oReceipt.PurchaseOrder.PurchaseOrderKey = PurchaseOrder;
                 oReceipt.PurchaseOrderDelivery.DeliveryNumber = PODeliveryNumber;

                // validate the POLineItem is part of the given PO
                oReceipt.PurchaseOrderItem.PurchaseOrder.PurchaseOrderKey =
                    PurchaseOrder;
                oReceipt.PurchaseOrderItem.POLineNumber =
                    key_BMCPOLineItem;
                // Loads the item by PO key and line number, so a line that belongs to another PO
                // does not match.
                oReceipt.PurchaseOrderItem.Load();

                if ( oReceipt.PurchaseOrderItem.PartCatalog.PartNumber != null && 
                    oReceipt.PurchaseOrderItem.PartCatalog.PartNumber != "")
                {
                    // A part mismatch sets the message and skips the delivery check, so only one
                    // error is reported.
                    if ( oReceipt.StockInformation.Part.PartNumber != oReceipt.PurchaseOrderItem.PartCatalog.PartNumber )
                    {
                        bPass = false;
                        string sMsg = "POPartNotMatchReceiptPart";
                        LoadLocalString(ref sErrorMsg, sMsg);
                    }
                    if (bPass && !DoesDeliveryHavePOLineItem(ref oReceipt))
                    {
                        bPass = false;
                        string sMsg = "Invalid_Delivery_POLineItem";
                        LoadLocalString(ref sErrorMsg, sMsg);
                    }
                }
                else
                {
                    bPass = false;
                    string sMsg = "RequisitionLIPartRequired";
                    LoadLocalString(ref sErrorMsg, sMsg);
                }
            }
            // check for error, all objects should have values
            else if (PurchaseOrder > 1
                || key_BMCPOLineItem != 0
                || PODeliveryNumber != 0 )
            {

                bPass = false;
                string sMsg = "PO_POLineItem_Delivery";
                LoadLocalString(ref sErrorMsg, sMsg);
            }
            // True when no PO data was given or when all three values are present and pass every
            // check.
            return bPass;
        }
    }
}
