/*
 * Saves return-to-vendor, transfer and reserve transactions for an inventory web applet, and fills
 * in total cost and part description as the user edits fields. Each save fetches its transaction
 * component from CompList by a stored key and loads non-deleted area, location, part and stock
 * records onto it. It then checks any purchase-order or requisition link, required locations and
 * page validation. Finally it runs the add inside a named database transaction: success commits
 * and moves to the post-add page, while failure rolls back and turns the result code into a
 * message or an option window. Option windows close with the name of a follow-up method such as
 * RunTheVendorReturnAgain, RunTheTransferAgain or RunForDifferentLocation. Those methods re-enter
 * the save using state values (QtyAvailable, PartKey, IssueQtySpecified, StockInformationKey),
 * which a failed save or a lookup selection must store first.
 */
using System;
using Welririx.Core;
using Welririx.Utility.ServerControls;
using System.Data;
using Welririx.UI.Web;
using Welririx.Core.Interface;
using Welririx.InstallationSetup;
using Welririx.UI.Web.Controls;
using Welririx.Utility;
using Welririx.UI.Web.Applets;
using Welririx.UI.Web.Controls.Rows;
using Welririx.UI.Web.Events;
using SearchTriggerMangement;

using Welririx.CommandCenter;
using Welririx.Inventory;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Inventory.Transactions;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// TransactionsApplet applet contains business logic functions
	/// that are used for doing all transactions.
	/// </summary>
	public partial class TransactionsApplet : Welririx.Inventory.Transactions.TransactionBaseApplet
	{
		#region Methods:

		/// <summary>
		/// Calculate Total Cost
		/// </summary>
		public Result CalculateTotalCost()
		{
			// Recomputes the total cost from the unit cost and quantity edit boxes.
			// Convert.ToDecimal turns a null control value into 0.
			Result result = Result.Success;

			decimal dUnitCost = Convert.ToDecimal(GetControlValue("ebUnitCost"));
			decimal dQuantity = Convert.ToDecimal(GetControlValue("ebQuantity"));
			// For example, a unit cost of 2.50 and a quantity of 4 give 10.00. The product is
			// computed every time but only written when both inputs are positive, so zero or
			// negative input leaves the previous total on screen.
			decimal dTotalCost = dUnitCost * dQuantity;

            if (dUnitCost > 0 && dQuantity > 0)
            {
                result = SetControlValue("ebTotalCost", dTotalCost);
            }
			//SCR 82261 Rounds up to 0 when Qty less then QtyPerUOP
			if (VContext.SourceID == "ebQuantity")
			{
				// Parts received is recalculated only when the quantity box raised the event. For
				// example, a quantity of 3 with 12 per UOP gives 36. This overwrites the result
				// from the total-cost write.
				double qtyPerUOP = Converter.CastToDouble(GetControlValue("ebQtyPerUOP"));
				double partReceived = Converter.CastToDouble(dQuantity) * qtyPerUOP;
				result = SetControlValue("ebPartsReceived", partReceived);
			}
            return result;
		}

		/// <summary>
		/// On Part Number Changing
		/// </summary>
		public Result OnPartNumberTextChanged()
		{
			// Fills the part description box from the part number the user typed.
			Result result = Result.Success;

			string partDesc = "";
			string strPartNumber = GetControlValue<string>("ebPartNumber");

			// A blank or whitespace part number skips the lookup entirely, so the old description
			// stays in place.
			if (!string.IsNullOrWhiteSpace(strPartNumber))
			{
				// getPartDescription returns the description through its out parameter, and the
				// box is set only if that lookup succeeded.
				result += getPartDescription(strPartNumber, out partDesc);

				if (result.IsSuccess)
				{
					result += SetControlValue("ebPartDescription", partDesc);
				}
			}
			return result;
		}

		/// <summary>
		/// Performs the save/validation of Return To Vendor transaction
		/// </summary>
		public Result SaveReturnToVendor()
		{
			// Validates and saves a return to vendor. bRun starts true and is only ever set false,
			// so once any check fails the add is skipped and nothing is saved.
			Result result = Result.Success;
			bool bRun=true;
			
			// If no component is registered under this key, the method returns Success without
			// doing anything.
			IReturnToVendorTransaction rtv = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
            if (rtv != null)
            {
                // IsDeleted is cleared before each LoadByID so that each load looks for a
                // non-deleted record. The area is loaded first because the stock information and
                // its location are linked to it before they load.
                rtv.StockArea.IsDeleted = 0;
                // This assignment restarts the result, and the loads that follow add onto it, so
                // the no-data check below sees the combined outcome of all five loads.
                result = rtv.StockArea.LoadByID();
                rtv.StockInformation.StockArea = rtv.StockArea;

                rtv.StockInformation.StockLocation.IsDeleted = 0;
                rtv.StockInformation.StockLocation.StockArea = rtv.StockArea;
                result += rtv.StockInformation.StockLocation.LoadByID();

                rtv.Part.IsDeleted = 0;
                // The stock record's part number is copied from the transaction's part so the
                // stock information load finds the row for that part in the chosen area and
                // location.
                rtv.StockInformation.Part.PartNumber = rtv.Part.PartNumber;
                rtv.StockInformation.Part.IsDeleted = 0;
                result += rtv.StockInformation.Part.LoadByID();

                rtv.StockInformation.IsDeleted = 0;
                result += rtv.StockInformation.LoadByID();

                #region Check To make sure there is a row for this area, part, location.

                // When no stock row exists for this area, part and location, only a validation
                // message is set on the part number box.
                if (result.IsNoDataFound)
                {
                    string errorString = "NoAreaPartLoc";
                    LoadLocalString(ref errorString, errorString);
                    SetValidationMessage("ebPartNumber", errorString);
                }

                #endregion

                else
                {
                    // The user must have access rights to the transaction's stock area; otherwise
                    // the no-access message is shown.
                    if (HaveStockAreaAccRight(rtv.StockArea.StockAreaKey))
                    {

                        #region Purchase Order Checks
                        // Each key stays 0 when its control holds null. A purchase order key of 1
                        // or less counts as no purchase order.
                        int iPOKey = 0, iPOLIKey = 0, iPODelKey = 0;

                        if (GetControlValue("ebReopenPO") != null)
                        {
                            iPOKey = (int)GetControlValue("ebReopenPO");
                        }
                        if (GetControlValue("ebPOLineItem") != null)
                        {
                            iPOLIKey = (int)GetControlValue("ebPOLineItem");
                        }
                        if (GetControlValue("ebPODelivery") != null)
                        {
                            iPODelKey = (int)GetControlValue("ebPODelivery");
                        }

                        // All three links must be present to run the purchase-order checks. For
                        // example, PO 5 with line item 2 and delivery 3 is checked, PO 0 with 0
                        // and 0 skips them, and PO 5 with line item 0 and delivery 3 falls through
                        // to the "all three or none" error.
                        if (iPOKey > 1 && iPOLIKey > 0 && iPODelKey > 0)
                        {

                            // Check that this PO contains a PO Line item that is linked to the DELIVERY SCR#66116 so cant return a TC delivery
                            // Sure is an extra read to DB but makes sense here.
                            //SCR#69255 --> Added the flag on reason for the failure
                            if (bRun && !RTVDoesDeliveryHavePOLineItem())
                            {
                                // Rejects a delivery that has no purchase-order line item. The
                                // checks below still run after this failure, so more than one
                                // message box can open.
                                bRun = false;
                                string errorString = "Invalid_Delivery_POLineItem";
                                LoadLocalString(ref errorString, errorString);
                                OpenMessageBox(errorString);
                            }

                            // Check that the purchase order item retrieved based on the key, has a part number
                            rtv.PurchaseOrderItem.LoadByKey();
                            // The purchase-order item's catalog part number must be non-empty and
                            // must equal the stock record's part number.
                            if (rtv.PurchaseOrderItem.PartCatalog.PartNumber != null &&
                                rtv.PurchaseOrderItem.PartCatalog.PartNumber != "")
                            {
                                if (rtv.StockInformation.Part.PartNumber != rtv.PurchaseOrderItem.PartCatalog.PartNumber)
                                {
                                    bRun = false;
                                    string errorString = "POPartNotMatchReceiptPart";
                                    LoadLocalString(ref errorString, errorString);
                                    OpenMessageBox(errorString);
                                }
                            }
                            else
                            {
                                // Error 
                                bRun = false;
                                string errorString = "RequisitionLIPartRequired";
                                LoadLocalString(ref errorString, errorString);
                                OpenMessageBox(errorString);
                            }

                        }
                        else if (iPOKey > 1 || iPOLIKey != 0 || iPODelKey != 0)
                        {
                            // ERROR MESSAGE since must have all 3 or none
                            bRun = false;
                            // Some but not all of the purchase order, line item and delivery were
                            // given.
                            string errorString = "PO_POLineItem_Delivery";
                            LoadLocalString(ref errorString, errorString);
                            OpenMessageBox(errorString);
                        }

                        #endregion

                        // Page validation runs only when the earlier checks passed, because &&
                        // short-circuits on bRun.
                        if (bRun && ValidatePageControls())
                        {
                            result += ValidateChildApplets();
                            // Continues only if the child applets validated with success and a
                            // severity no worse than Warning.
                            if (result.IsSuccess && result.Severity <= ResultSeverity.Warning)
                            {
                                #region Location Check

                                // For areas that require locations, a blank or whitespace location
                                // name blocks the save and flags the location box.
                                if (rtv.StockArea.LocationsRequired)
                                {
                                    string sLocName = rtv.StockInformation.StockLocation.LocationName;
                                    if (sLocName == null || sLocName.Trim().Length == 0)
                                    {
                                        string errorString = "LocationRequired";
                                        LoadLocalString(ref errorString, errorString);
                                        SetValidationMessage("ebLocationName", errorString);
                                        bRun = false;
                                    }
                                }
                                // Unboxes a state flag that is passed to AddReturnToVendor.
                                // RunTheVendorReturnAgain sets it to true before retrying, and
                                // nothing here sets it back to false.
                                bool issueQtySpecified = (bool)GetStateValue("IssueQtySpecified");
                                
                                #endregion

                                #region Add Return to Vendor Transaction
                                if (bRun)
                                {
                                    try
                                    {
                                        // The same transaction name is used when committing and
                                        // when rolling back.
                                        string transaction = "SaveVendor";
                                        rtv.BeginTransaction(transaction);
                                        rtv.ProcessCollectionsRecursively = true;
                                        double newQtyAvail = 0;
                                        // The new quantity available comes back through the ref
                                        // argument. It is saved to state before the success check
                                        // so an option window opened on failure can use it.
                                        result = rtv.AddReturnToVendor(ref newQtyAvail, issueQtySpecified);
                                        this.SaveStateValue("QtyAvailable", newQtyAvail);

                                        if (result.IsSuccess)
                                        {
                                            result += rtv.CommitTransaction(transaction);

                                            if (result.IsSuccess)
                                            {
                                                // These state values feed the post-add page that the
                                                // view switches to next.
                                                SaveStateValue("TransactionType", "Return To Vendor");
                                                SaveStateValue("TransactionNumber", rtv.TransactionNumber);
                                                SaveStateValue("Quantity", rtv.Quantity.ToString());
                                                result += SetViewPage(this.PagePath + "/PostAddTransaction.aspx");
                                            }
                                        }
                                        else
                                        {
                                            // After the rollback, each code check below is
                                            // independent and replaces the result with the outcome
                                            // of the message or window it opens.
                                            result += rtv.RollBackTransaction(transaction);
                                            #region Cannot find part in location
                                            // Code 67890 sets a fixed validation message on the
                                            // part number box.
                                            if (result.Code == 67890)
                                            {
                                                result = Page.AddCommand(new CmdSetValidationMsg("ebPartNumber", "This Part is not stored in this location"));
                                            }

                                            #endregion
                                            #region Not Enough Qty Exception Handling
                                            // Codes 68004 and 68005 each open a 630 by 286 option
                                            // window, QtyNotEnoughForReturn and
                                            // QtyAvailableForReturn respectively.
                                            if (result.Code == 68004)
                                            {
                                                result = OpenModalWindow(
                                                this.PagePath + "/QtyNotEnoughForReturn.aspx", 630, 286, "Choose an option");
                                            }
                                            #endregion
                                            #region Qty Used > Qty Avail Exception Handling
                                            if (result.Code == 68005)
                                            {
                                                result = OpenModalWindow(
                                                this.PagePath + "/QtyAvailableForReturn.aspx", 630, 286, "Choose an option");
                                            }
                                            #endregion
                                            #region Invalid PO Delivery state
                                            // The remaining codes (999, 1254996, 1254994, 1254993)
                                            // each show a localized message keyed by name.
                                            if (result.Code == 999)
                                            {
                                                string msg = "InvalidPODeliveryReturnedQty";
                                                LoadLocalString(ref msg, msg);
                                                result = OpenMessageBox(msg);
                                            }
                                            #endregion

                                            #region Code For Quantity Not Available
                                            if (result.Code == 1254996)
                                            {
                                                string msg = "QuantitiesNotMatch";
                                                LoadLocalString(ref msg, msg);
                                                result = OpenMessageBox(msg);
                                            }
                                            #endregion
                                            #region Code For Tracked Parts
                                            if (result.Code == 1254994)
                                            {
                                                string msg = "TrackedPartsRequired";
                                                LoadLocalString(ref msg, msg);
                                                result = OpenMessageBox(msg);
                                            }
                                            #endregion
                                            #region Code For Qty Used Exceeds Qty Available
                                            if (result.Code == 1254993)
                                            {
                                                string msg = "QtyUsedExceedsQtyAvail";
                                                LoadLocalString(ref msg, msg);
                                                result = OpenMessageBox(msg);
                                            }
                                            #endregion
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // On an exception, the error box is shown first and then
                                        // the open transaction is rolled back without a name.
                                        OpenErrorBox(ex);
                                        result += rtv.RollBackTransaction();
                                    }
                                }
                                #endregion

                            }

                        }
                    }
                    else
                    {
						// Shown when the user lacks access rights to the loaded stock area.
						string errorString = "NoStockAreaAccess";
                        LoadLocalString(ref errorString, errorString);
                        OpenMessageBox(errorString);
                    }
                }
            }
            return result;
		}

        /// <summary>
        /// Retry saving RTV transaction with available quantity
        /// </summary>
        public Result ReturnAll()
        {
            // Closes the option window and names RunTheVendorReturnAgain as the follow-up.
            return CloseModalView("RunTheVendorReturnAgain");
        }
		
        public Result RunTheVendorReturnAgain()
        {
            // Marks the issue quantity as specified and then reruns the whole return-to-vendor
            // save, so every check runs again.
            this.SaveStateValue("IssueQtySpecified", true);
            return SaveReturnToVendor();
        }

		/// <summary>
		/// Performs the save/validation of Transfer transaction
		/// </summary>
		public Result SaveTransfer()
		{
			// Checks the optional requisition link, then hands off to SaveTransferReturnFromPrompt
			// for the actual save. A part mismatch instead defers the save to the user's Yes/No
			// answer.
			Result result = Result.Success;
			bool bRun = true;			
			
			ITransferTransaction tfr = (ITransferTransaction)CompList.GetByID(m_TFR_TRANSACTION);
			if (tfr != null)
			{
				int iReqKey = Converter.CastToInt(GetControlValue("ebRequisition"));
				int iReqLIKey = Converter.CastToInt(GetControlValue("ebRequisitionLineItem"));
				// Requisition checks are skipped only when there is no requisition, meaning a key
				// of 1 or less and a line item of 0. For example, 0 and 0 skips them, 5 and 0
				// gives BothRequisitionAndLineItem, and 5 and 7 loads the line item.
				if (!(iReqKey <= 1 && iReqLIKey == 0))
				{
					if (iReqKey > 1 && iReqLIKey > 0)
					{
						result = tfr.RequisitionLineItem.LoadByID();
						if ((result.IsSuccess && !result.IsNoDataFound))
						{
							// The line item must be a Transfer request.
							if (tfr.RequisitionLineItem.RequestType == RequisitionRequestType.Transfer)
							{
								// Line items that are Refused, Cancelled, Completed, Issued or
								// Closed cannot be transferred.
								if (tfr.RequisitionLineItem.Status != RequisitionStatus.Refused &&
											tfr.RequisitionLineItem.Status != RequisitionStatus.Cancelled &&
											tfr.RequisitionLineItem.Status != RequisitionStatus.Completed &&
											tfr.RequisitionLineItem.Status != RequisitionStatus.Issued &&
											tfr.RequisitionLineItem.Status != RequisitionStatus.Closed)
								{
									// The source part is loaded here only so its number can be
									// compared with the requisition's part.
									tfr.StockInformation.Part.IsDeleted = 0;
									tfr.StockInformation.Part.LoadByID();
									if ((tfr.RequisitionLineItem.Part.PartNumber != null &&
											tfr.RequisitionLineItem.Part.PartNumber != ""))
									{
										// A mismatch asks Yes/No and names SaveTransferDecision as
										// the callback, so the save continues only if the user
										// agrees.
										if (tfr.StockInformation.Part.PartNumber != tfr.RequisitionLineItem.Part.PartNumber)
										{
											bRun = false;
											string errorString = "PartNotMatch";
											LoadLocalString(ref errorString, errorString);
											OpenMessageBox(
												errorString, 
												new EventDelegate(SaveTransferDecision),
												CmdShowMessageBox.MessageBoxButton.YesNo);
										}
									}
									else
									{
										bRun = false;
										// Error 
										string errorString = "RequisitionLIPartRequired";
										LoadLocalString(ref errorString, errorString);
										OpenMessageBox(errorString);
									}
								}
								else
								{
									// ERROR
									bRun = false;
									string errorString = "InvalidStateForIssueTrans";
									LoadLocalString(ref errorString, errorString);
									OpenMessageBox(errorString);
								}
							}
							else
							{
								// ERROR
								bRun = false;
								string errorString = "InvalidRequestType";
								// This uses the overload of LoadLocalString that returns the text,
								// and adds the message box outcome to the result.
								result += OpenMessageBox(LoadLocalString(errorString));

							}
						}
						else
						{
							// ERROR
							bRun = false;
							string errorString = "InvalidRequisitionLineItem";
							LoadLocalString(ref errorString, errorString);
							OpenMessageBox(errorString);
						}
					}
					else
					{
						//ERROR since they must pass in both or none
						bRun = false;
						string errorString = "BothRequisitionAndLineItem";
						LoadLocalString(ref errorString, errorString);
						OpenMessageBox(errorString);
					}

				}
				if(bRun)
				{
					// Its result is combined with any result from the requisition load.
					result += SaveTransferReturnFromPrompt();
				}
			}
			return result;
		}
        
		/// <summary>
		/// Proceeds with the transfer only when the first argument is the string "Ok". Any other
		/// answer, or no arguments, returns Success with nothing saved.
		/// </summary>
		public Result SaveTransferDecision(params object[] val)
		{
			Result result = Result.Success;
			
			if (val != null && val.Length > 0 && (string) val[0] == "Ok")
			{
				result += SaveTransferReturnFromPrompt();
			}
			return result;
		}

		/// <summary>
		/// Loads the source and destination records, checks access and required locations, and then
		/// adds the transfer in a named database transaction. It is also entered directly from the
		/// part-mismatch prompt.
		/// </summary>
		public Result SaveTransferReturnFromPrompt()
		{
			Result result = Result.Success;
			
			ITransferTransaction tfr = (ITransferTransaction)CompList.GetByID(m_TFR_TRANSACTION);
			
			if (tfr != null)
			{
				tfr.StockArea.IsDeleted = 0;
				// Restarts the result, and the following loads add onto it for the no-data check.
				result = tfr.StockArea.LoadByID();
				tfr.StockInformation.StockArea = tfr.StockArea;                    
				tfr.StockInformation.IsDeleted = 0;

				tfr.DestinationArea.IsDeleted = 0;
				result += tfr.DestinationArea.LoadByID();

				// The destination stocked part and its location are bound to the destination area
				// before the location loads.
				tfr.DestinationStockedPart.StockArea = tfr.DestinationArea;
				tfr.DestinationStockedPart.IsDeleted = 0;

				tfr.DestinationStockedPart.StockLocation.StockArea = tfr.DestinationArea;
				tfr.DestinationStockedPart.StockLocation.IsDeleted = 0;
				result += tfr.DestinationStockedPart.StockLocation.LoadByID();

				tfr.StockInformation.StockLocation.IsDeleted = 0;
				tfr.StockInformation.StockLocation.StockArea = tfr.StockArea;
				result += tfr.StockInformation.StockLocation.LoadByID();

				tfr.StockInformation.Part.IsDeleted = 0;
				result += tfr.StockInformation.Part.LoadByID();

                // The destination part number is copied from the source part, so it has to come
                // after the source part load.
                tfr.DestinationStockedPart.Part.PartNumber = tfr.StockInformation.Part.PartNumber;
                tfr.DestinationStockedPart.Part.IsDeleted = 0;
                result += tfr.DestinationStockedPart.Part.LoadByID();

				#region Check To make sure there is a row for this area, part, location.

				if (result.IsNoDataFound)
				{
					string errorString = "NoAreaPartLoc";
					LoadLocalString(ref errorString, errorString);
					SetValidationMessage("ebPartNumber", errorString);
				}

				#endregion

				else
				{
					// Access rights are checked against the source stock area only.
					if (HaveStockAreaAccRight(tfr.StockInformation.StockArea.StockAreaKey))
					{
						bool bRet = true;
						
						#region Source Location Check

						if (tfr.StockArea.LocationsRequired)
						{
							string sLocName = tfr.StockInformation.StockLocation.LocationName;
							if (sLocName == null || sLocName.Trim().Length == 0)
							{
								string errorString = "LocationRequired";
								LoadLocalString(ref errorString, errorString);
								SetValidationMessage("ebLocationName", errorString);
								bRet = false;
							}
						}

						#endregion

						#region Destination Area/Location Check

						// The destination area is loaded again by the name in the destination box
						// into a new component, and only that copy's setting decides whether a
						// destination location is required.
						string sDestStockAreaName = GetControlValue("ebDestStockArea").ToString();
						IStockArea destStockArea = (IStockArea)NewComponent("Welririx.Inventory.StockArea");
						if (destStockArea != null)
						{
							destStockArea.IsDeleted = 0;
							destStockArea.StockArea = sDestStockAreaName;
							result += destStockArea.LoadByID();
							// The destination location rule is enforced only when that area was
							// actually found.
							if(result.IsSuccess && !result.IsNoDataFound)
							{
								if (destStockArea.LocationsRequired)
								{
									string sDestLocation = GetControlValue("ebDestLocationName").ToString();
									if (sDestLocation == null || sDestLocation.Trim().Length == 0)
									{
										string errorString = "LocationRequired";
										LoadLocalString(ref errorString, errorString);
										SetValidationMessage("ebDestLocationName", errorString);
										bRet = false;
									}
								}
							}
						}

						#endregion

						if (bRet && ValidatePageControls())
						{
							// see if validation passed by firing the child website applets validation event method
							result += ValidateChildApplets();
							if (result.IsSuccess && result.Severity <= Welririx.Core.ResultSeverity.Warning)
							{
								#region Add Transfer Transaction
								try
								{
									string transaction = "SaveTransfer";
									tfr.BeginTransaction(transaction);
									tfr.ProcessCollectionsRecursively = true;
									double newQtyAvail = 0;
									// The ref argument returns the new quantity available. It is
									// saved along with the part key before the success check,
									// because RunTheTransferAgain and TransferFromOther read them
									// after a failure.
									result = tfr.AddTransfer(ref newQtyAvail);
									this.SaveStateValue("QtyAvailable", newQtyAvail);
									this.SaveStateValue("PartKey", tfr.StockInformation.Part.PartKey);									

									if (result.IsSuccess)
									{
										result += tfr.CommitTransaction(transaction);

										if (result.IsSuccess)
										{
											SaveStateValue("TransactionType", "Transfer");
											SaveStateValue("TransactionNumber", tfr.TransactionNumber);
											SaveStateValue("Quantity", tfr.Quantity.ToString());
											result += SetViewPage(this.PagePath + "/PostAddTransaction.aspx");
										}
									}
									else
									{
										// Every code block below runs independently after the
										// rollback.
										result += tfr.RollBackTransaction(transaction);

										#region Cannot find part in location
										if (result.Code == 67890)
										{
											result = Page.AddCommand(new CmdSetValidationMsg("ebPartNumber", "This Part is not stored in this location"));
										}
										#endregion
										#region Not Enough Qty Exception Handling
										// Code 67891 opens the QtyNotEnoughTransfer window, and
										// code 67894 opens the smaller NoQtyTransfer window.
										if (result.Code == 67891)
										{
											result = OpenModalWindow(
												this.PagePath + "/QtyNotEnoughTransfer.aspx", 630, 286, "Choose an option");
										}
										#endregion
										#region Qty Used == 0 Exception Handling
										if (result.Code == 67894)
										{
											result = OpenModalWindow(
												this.PagePath + "/NoQtyTransfer.aspx", 500, 286, "Choose an option");
										}
										#endregion
										#region Cannot find available part in other Locations in area
										//SCR# 75879: No part tracked at any locations in the same area
										if (result.Code == 1078999)
										{
												// Shows the result's own description and leaves the
												// result unchanged.
												OpenMessageBox(result.Description);
										}
										#endregion

                                        #region Code For Quantity Not Available
                                        if (result.Code == 1254996)
										{
											string msg = "QuantitiesNotMatch";
											LoadLocalString(ref msg, msg);
											result = OpenMessageBox(msg);
										}
										#endregion
										#region Code For Tracked Parts
										if (result.Code == 1254994)
										{
											string msg = "TrackedPartsRequired";
											LoadLocalString(ref msg, msg);
											result = OpenMessageBox(msg);
										}
										#endregion 
										#region Custom message from Trigger
										// Any remaining failure with a non-empty description and
										// severity ones shows that description as it stands.
										if (!result.Description.Equals(string.Empty) && result.Severity == Welririx.Core.ResultSeverity.ones)
										{
											result = OpenMessageBox(result.Description);
										}
										#endregion
									}
								}
								catch (System.Exception ex)
								{
									OpenErrorBox(ex);
									result += tfr.RollBackTransaction();
								}
								#endregion
							}
						}
					}
					else
					{
						string errorString = "NoStockAreaAccess";
						LoadLocalString(ref errorString, errorString);
						OpenMessageBox(errorString);
					}
				}
			}
			return result;
		}

        /// <summary>
        /// SCR 81011 -- Enhancement to not just have
        /// the ability to enter the same stock again
        /// but from another location.
        /// </summary>
        public Result TransferFromOther()
        {
            // Lists every stock record of the part from the last transfer attempt and opens a
            // lookup window. OnCloseLocWin receives the user's choice.
            Result res = Result.Success;

            #region delegate for after done
            EventDelegate del = new EventDelegate(OnCloseLocWin);
            #endregion

            DataSet other;
            // The PartKey was stored by SaveTransferReturnFromPrompt during the failed transfer.
            int iPartKey = Convert.ToInt32(this.GetStateValue("PartKey"));

            #region Get a list of locations where x part can be found
            // Groups by stock key so there is one row per stock record. The quantity is summed
            // across the joined rows from the table aliased lot, and max() picks the single name
            // each group carries.
            string sql = @"select s.stkkey, max(p.prtno) as PartNumber, max(a.stkarea) as StockArea, max(l.stkloc) as StockLocation, sum(QTY) as Quantity from inventory.prtstk s, inventory.prtarea a, inventory.prtloc l, inventory.prtltsk lot, inventory.prtcat p where s.stkareakey = a.stkareakey and s.stklockey = l.stklockey and s.prtkey = p.prtkey and s.stkkey = lot.stkkey and p.prtkey = " + iPartKey + @" group by s.stkkey";

            res = DataServices.ExecSQL(CurrentUser.GetProvider(), sql, null, out other);
            #endregion
            #region Set column aliasness
            // The stkkey column gets the caption StockInformationKey, which is the cell name
            // OnCloseLocWin reads from the selected row.
            if (other != null && other.Tables.Count > 0 && other.Tables[0].Rows.Count > 0)
            {
                foreach (DataColumn col in other.Tables[0].Columns)
                {
                    switch (col.ColumnName.ToUpper())
                    {
                        case "STKKEY":
                            {
                                col.Caption = "StockInformationKey";
                                break;
                            }
                        case "PRTNO":
                            {
                                col.Caption = "PartNumber";
                                break;
                            }
                        case "STKAREA":
                            {
                                col.Caption = "StockArea";
                                break;
                            }
                        case "STKLOC":
                            {
                                col.Caption = "StockLocation";
                                break;
                            }
                        case "QTY":
                            {
                                col.Caption = "Quantity";
                                break;
                            }
                    }
                }
            }
            #endregion

            // Passes the first result table to the LocationLookup control, with OnCloseLocWin as
            // the close delegate.
            res = OpenCustomSearchWindow(del, true, false, PagePath + "/LocationLookup.ascx", other.Tables[0]);

            return res;
        }

        /// <summary>
        /// SCR 81011 -- Enhancement to not just have
        /// the ability to enter the same stock again
        /// but from another location.
        /// </summary>
        public Result OnCloseLocWin(params object[] obj)
        {
            // Acts only when a GridState with at least one selected row comes back. Otherwise it
            // returns Success and leaves the window state as it is.
            Result res = Result.Success;
            if (obj != null && obj.Length > 0 && obj[0] is GridState)
            {
                GridState state = (GridState)obj[0];
                if (state != null && state.SelectedRows.Count > 0)
                {
                        // Each selected row overwrites the same state value, so with keys 10 and
                        // 14 selected, 14 is kept.
                        foreach (GridState.GridRow row in state.SelectedRows)
                        {
                            this.SaveStateValue("StockInformationKey", row.Cells["StockInformationKey"].Value);
                        }

                        // Names RunForDifferentLocation as the follow-up, which will use the saved
                        // key.
                        res = CloseModalView("RunForDifferentLocation");
                        return res;
                }
            }
            return res;
        }

        /// <summary>
        /// SCR 81011 -- Enhancement to not just have
        /// the ability to enter the same stock again
        /// but from another location.
        /// Re run the transaction with the information that they give us.
        /// once they have saved AVAILABLE Quantity
        /// </summary>
        public Result RunTheTransferAgain()
        {
            Result result = Result.Success;
            // Reads the quantity available that the failed transfer stored and parses it as a
            // double.
            double qtyAvailable = double.Parse(this.GetStateValue("QtyAvailable").ToString());
            try
            {
                ITransferTransaction tfr = (ITransferTransaction)CompList.GetByID(m_TFR_TRANSACTION);
                if (tfr != null)
                {
                    double factor = 1;
                    // Converts the quantity to units of issue. For example, 24 available with 12
                    // per unit gives a quantity of 2, and a per-unit value of 1 or less leaves the
                    // quantity unchanged.
                    if (tfr.StockInformation.QuantityPerUOI > 1)
                    {
                        factor = tfr.StockInformation.QuantityPerUOI;
                    }
                    tfr.Quantity = qtyAvailable/factor;
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            // SaveTransfer reruns even if setting the quantity threw, so all requisition and
            // location checks apply again.
            result = SaveTransfer();
            return result;
        }

        /// <summary>
        /// SCR 81011 -- Enhancement to not just have
        /// the ability to enter the same stock again
        /// but from another location.
        /// Re run the transaction with the information that they give us.
        /// once they have selected another stock place to do it
        /// </summary>
        public Result RunForDifferentLocation()
        {
            Result result = Result.Success;
            // Uses the stock record key stored by OnCloseLocWin.
            int stockInfoKey = int.Parse((GetStateValue("StockInformationKey")).ToString());
            try
            {
                ITransferTransaction tfr = (ITransferTransaction)CompList.GetByID(m_TFR_TRANSACTION);
                if (tfr != null)
                {
                    // Points the transfer's source stock record at the selected key, and the full
                    // save then reruns.
                    tfr.StockInformation.StockInformationKey = stockInfoKey;
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            result = SaveTransfer();
            return result;
        }

        /// <summary>
        /// SCR 81011 
        /// </summary>
        public Result TransferAvailable()
        {
            // Closes the option window and names RunTheTransferAgain as the follow-up.
            return CloseModalView("RunTheTransferAgain");
        }

        /// <summary>
        /// SCR 81011
        /// </summary>
        public Result CancelTransaction()
        {
            // Closes the option window through the base class with false, and no retry method is
            // named.
            return base.CloseModalView(false);
        }

		/// <summary>
		/// Performs the save/validation of Reserve transaction
		/// </summary>
		public Result SaveReserve()
		{
			// Applies the same requisition and line-item rules as SaveTransfer, but without the
			// request-type or status checks. It compares the transaction's own part rather than a
			// loaded stock part.
			Result result = Result.Success;
			bool bRun=true;			
			
			IPartReserveTransaction reserveTrans = (IPartReserveTransaction)CompList.GetByID(m_RES_TRANSACTION);
			if (reserveTrans != null)
			{
				int iReqKey = Converter.CastToInt(GetControlValue("ebRequisition"));
				int iReqLIKey = Converter.CastToInt(GetControlValue("ebRequisitionLineItem"));
				if (!(iReqKey <= 1 && iReqLIKey == 0))
				{
					if (iReqKey > 1 && iReqLIKey > 0)
					{
						result = reserveTrans.RequisitionLineItem.LoadByID();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							if (reserveTrans.RequisitionLineItem.Part.PartNumber != null &&
								reserveTrans.RequisitionLineItem.Part.PartNumber != "")
							{
								if(reserveTrans.Part.PartNumber != reserveTrans.RequisitionLineItem.Part.PartNumber )
								{
									bRun = false;
									string errorString = "PartNotMatch";
									LoadLocalString(ref errorString, errorString);
									OpenMessageBox(
										errorString, 
										new EventDelegate(SaveReserveDecision),
										CmdShowMessageBox.MessageBoxButton.YesNo);
								}
							}
							else
							{
								bRun = false;
								// Error 
								string errorString = "RequisitionLIPartRequired";
								LoadLocalString(ref errorString, errorString);
								OpenMessageBox(errorString);
							}
						}
						else
						{
							bRun = false;
							// Error 
							string errorString = "InvalidRequisitionLineItem";
							LoadLocalString(ref errorString, errorString);
							OpenMessageBox(errorString);
						}
					}
					else
					{
						//ERROR since they must pass in both or none
						bRun = false;
						string errorString = "BothRequisitionAndLineItem";
						LoadLocalString(ref errorString, errorString);
						OpenMessageBox(errorString);
					}

				}
				if(bRun)
				{
					// The save's outcome is not merged in, so this returns only the
					// requisition-check result.
					SaveReserveReturnFromPrompt();
				}
			}
			return result;
		}

        
		/// <summary>
		/// Continues the reserve save only when the first argument is the string "Ok". The returned
		/// result is always Success.
		/// </summary>
		public Result SaveReserveDecision(params object[] val)
		{
			Result result = Result.Success;
			
			if (val != null && val.Length > 0 && (string) val[0] == "Ok")
			{
				SaveReserveReturnFromPrompt();
			}
			return result;
		}
        		#endregion
	}

}
