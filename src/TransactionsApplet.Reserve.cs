/*
 * Saves part reserve and return-from-reserve transactions for a web applet, each along the same
 * path: fetch the transaction component from CompList by its ID, load its stock area, location,
 * part and stock information, check access and validation, then add and commit inside a named
 * transaction or roll back. When the add call reports a known quantity problem, a modal page
 * opens. The short ReserveAll, ReserveAvailable and ReturnOriginalReserveQty methods close that
 * modal view, passing the name of a Run... method. Those methods set or adjust the quantity from
 * session state and rerun a save. The values QtyAvailable and OriginalQty carry quantities filled
 * in by the add calls, and ReserveQtySpecified carries the flag that RunTheReserve sets.
 */
using System;
using System.Web;
using Welririx.Core;
using Welririx.Core.Collections;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;

namespace Welririx.Inventory.Transactions
{
	public partial class TransactionsApplet : TransactionBaseApplet
	{
		/// <summary>
		/// Validates and saves the reserve transaction held under m_RES_TRANSACTION; if no
		/// component has that ID, nothing is done and Success is returned.
		/// </summary>
		public Result SaveReserveReturnFromPrompt()
		{
			Result result = Result.Success;
			IPartReserveTransaction reserveTrans = (IPartReserveTransaction)CompList.GetByID(m_RES_TRANSACTION);
			
			if (reserveTrans != null)
			{
				// Each lookup has IsDeleted cleared before LoadByID, and the loaded stock area is
				// shared into StockInformation and its location so later loads are scoped to it.
				// The results are combined with +=, so the IsNoDataFound test below covers all
				// four loads.
				reserveTrans.StockArea.IsDeleted = 0;
				result = reserveTrans.StockArea.LoadByID();
				reserveTrans.StockInformation.StockArea = reserveTrans.StockArea;
				reserveTrans.StockInformation.StockLocation.IsDeleted = 0;
				reserveTrans.StockInformation.StockLocation.StockArea = reserveTrans.StockArea;
				result += reserveTrans.StockInformation.StockLocation.LoadByID();
				reserveTrans.Part.IsDeleted = 0;//IsDeleted is required
				// The stock information part is keyed by the transaction's own part number before
				// loading.
				reserveTrans.StockInformation.Part.PartNumber = reserveTrans.Part.PartNumber;
				reserveTrans.StockInformation.Part.IsDeleted = 0;
				result += reserveTrans.StockInformation.Part.LoadByID();
				reserveTrans.StockInformation.IsDeleted = 0;
				result += reserveTrans.StockInformation.LoadByID();

				if (result.IsNoDataFound)
				{
					string tempStr = "NoAreaPartLoc";
					LoadLocalString(ref tempStr, tempStr); 
					SetValidationMessage("ebPartNumber", tempStr);
				}
				else
				{
					// Once the loads succeed, the access check, page validation and child-applet
					// validation must pass in turn; a failing page validation returns without a
					// message from this method.
					if (HaveStockAreaAccRight(reserveTrans.StockInformation.StockArea.StockAreaKey))
					{
						if (ValidatePageControls())
						{
							result += ValidateChildApplets();
							// Severity must be exactly Success, so a result that succeeds with a
							// lower severity still stops the save here.
							if (result.IsSuccess && result.Severity == ResultSeverity.Success)
							{
								bool everythingIsFine = true;
								//	IMPORTANT:	Only one of work order, group project or service request
								//				may have a value; inform the user when more than one is filled
								int workOrderNo = reserveTrans.WorkOrder.WorkOrderNumber;
								int gpKey = reserveTrans.GroupProject.GroupProjectKey;
								int srNo = reserveTrans.ServiceRequestNumber.ServiceRequestNumber;
								// Fires when two or three of the numbers are above 1: it is not
								// exactly one set, yet at least one is set. Example: work order 5,
								// group project 3, service request 0 fails all three single-value
								// tests and passes the last, so the message shows; all three at 1
								// or below shows nothing.
								if ( !(workOrderNo > 1 && gpKey <= 1 && srNo <= 1)  
									&& !(workOrderNo <= 1 && gpKey > 1 && srNo <= 1)
									&& !(workOrderNo <= 1 && gpKey <= 1 && srNo > 1)
									&& (workOrderNo > 1 || gpKey > 1 || srNo > 1)
									)
								{
									string tempStr = "FillOneBox";
									LoadLocalString(ref tempStr, tempStr);
									CmdSetValidationMsg csvm = new CmdSetValidationMsg("GroupBox1", tempStr);
									Page.AddCommand(csvm);
									everythingIsFine = false;
								}

								//validation for locations required
								if (reserveTrans.StockArea.LocationsRequired)
								{
									string locationName = reserveTrans.StockInformation.StockLocation.LocationName;
									if (locationName == null || locationName.Trim().Length == 0)
									{
										string tempStr = "LocationRequired";
										LoadLocalString(ref tempStr, tempStr); 
										SetValidationMessage("ebLocationName", tempStr);
										everythingIsFine = false;
									}
								}
		
								//validation for req step to make sure if it has one then we use that one to fill the work order and req 
								if (everythingIsFine)
								{
									// With a requisition present (key above 1), each of the work
									// order, group project and service request is checked against
									// it. A value set on the transaction must match the
									// requisition's, and the requisition must not carry either of
									// the other two. A value missing on the transaction is copied
									// from the requisition. Keys of 1 or below count as unset
									// throughout.
									if ((reserveTrans.WorkOrder.WorkOrderNumber > 1)&&(reserveTrans.RequisitionLineItem.Requisition.RequisitionKey > 1))
									{
										if ((reserveTrans.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber > 1)&&(reserveTrans.WorkOrder.WorkOrderNumber != reserveTrans.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber))
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("WODoesNotHaveRequisition"));
										}
										else if (reserveTrans.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber> 1)
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("RequisitionHasServiceRequest"));
										}
										else if (reserveTrans.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey > 1)
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("RequisitionHasGroupProject"));
										}
									}
									else if ((everythingIsFine)&&(reserveTrans.WorkOrder.WorkOrderNumber <= 1)&&(reserveTrans.RequisitionLineItem.Requisition.RequisitionKey > 1)&&(reserveTrans.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber> 1))
									{
										// Example: transaction work order 0 and requisition work
										// order 42 makes the transaction's work order 42 before
										// the group project check runs.
										reserveTrans.WorkOrder.WorkOrderNumber = reserveTrans.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber;
									}
									// This check and the service request check test
									// everythingIsFine again, so a mismatch found earlier shows
									// only its own message.
									if ((everythingIsFine)&&(reserveTrans.GroupProject.GroupProjectKey > 1)&&(reserveTrans.RequisitionLineItem.Requisition.RequisitionKey > 1))
									{
										if ((reserveTrans.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey >1)&&(reserveTrans.GroupProject.GroupProjectKey != reserveTrans.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey))
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("GPDoesNotHaveRequisition"));
										}
										else if (reserveTrans.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber > 1)
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("RequisitionHasServiceRequest"));
										}
										else if (reserveTrans.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber > 1)
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("RequisitionHasWorkOrder"));
										}
									}
									else if ((everythingIsFine)&&(reserveTrans.GroupProject.GroupProjectKey <= 1)&&(reserveTrans.RequisitionLineItem.Requisition.RequisitionKey > 1)&&(reserveTrans.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey >1))
									{
										reserveTrans.GroupProject.GroupProjectKey = reserveTrans.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey;
									}
									if ((everythingIsFine)&&(reserveTrans.ServiceRequestNumber.ServiceRequestNumber > 1)&&(reserveTrans.RequisitionLineItem.Requisition.RequisitionKey > 1))
									{
										if ((reserveTrans.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber>1)&&(reserveTrans.ServiceRequestNumber.ServiceRequestNumber != reserveTrans.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber))
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("SRDoesNotHaveRequisition"));
										}
										else if (reserveTrans.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey > 1)
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("RequisitionHasGroupProject"));
										}
										else if (reserveTrans.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber> 1)
										{
											everythingIsFine = false;
											OpenMessageBox(LoadLocalString("RequisitionHasWorkOrder"));
										}
									}
									else if ((everythingIsFine)&&(reserveTrans.ServiceRequestNumber.ServiceRequestNumber <= 1)&&(reserveTrans.RequisitionLineItem.Requisition.RequisitionKey > 1)&&(reserveTrans.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber>1))
									{
										reserveTrans.ServiceRequestNumber.ServiceRequestNumber = reserveTrans.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber;
									}
								}

								// ReserveQtySpecified is read from session state as a bool and
								// passed to AddReserve; RunTheReserve sets it to true.
								bool reserveSpecified = (bool)GetStateValue("ReserveQtySpecified");

								if (everythingIsFine)
								{
									try
									{
										// Begin, commit and rollback all use the name
										// "SaveReserve", so every exit from the try after
										// BeginTransaction ends in a commit or a rollback under
										// that name.
										reserveTrans.BeginTransaction("SaveReserve");
										reserveTrans.ProcessCollectionsRecursively = true;

										double qtyToReserve = 0.0;
										// This assignment replaces the combined validation result,
										// so the caller sees the save's outcome. AddReserve fills
										// qtyToReserve, and that value is kept as QtyAvailable for
										// RunTheReserveAvailable even when the add fails.
										result = reserveTrans.AddReserve(ref qtyToReserve,reserveSpecified);

										SaveStateValue("QtyAvailable",qtyToReserve);
										
										if (result.IsSuccess)
										{
											result +=reserveTrans.CommitTransaction("SaveReserve");
											if (result.IsSuccess)
											{
												// These state values, set only after a successful
												// commit, are what the PostAddTransaction page is
												// shown after.
												SaveStateValue("TransactionType", "Reserve");
												SaveStateValue("TransactionNumber", reserveTrans.TransactionNumber);
												SaveStateValue("Quantity", reserveTrans.Quantity.ToString());
												result += SetViewPage(PagePath + "/PostAddTransaction.aspx");
											}

										}
										else
										{
											// The checks run in sequence, and each reads result as
											// reassigned by the one before it; the rollback runs
											// after them whatever code was seen.
											if (result.Code == 67890)
											{
												result = Page.AddCommand( new CmdSetValidationMsg("ebPartNumber", "This Part is not stored in this location") );
											}

											if (result.Code == 67995)//quantity of reserve not available in stock.
											{
												// Not enough stock to reserve: the modal page is
												// opened. ReserveAll and ReserveAvailable lead back
												// into a save from its follow-up.
												result = OpenModalWindow(PagePath + "/QtyNotEnoughReserve.aspx",630, 286, "Choose an option");
											}
											if (result.Code == 1078999)
											{
												result = base.OpenMessageBox(result.Description);
											}
											else if (!result.Description.Equals(string.Empty) && result.Severity == ResultSeverity.Error)
											{
												result = base.OpenMessageBox(result.Description); 
											}

											result += reserveTrans.RollBackTransaction("SaveReserve");
										}
									}
									catch (Exception exp)
									{
										// An exception is shown and the named transaction is
										// rolled back, and result keeps whatever it held before
										// the throw.
										OpenErrorBox(exp);
										result += reserveTrans.RollBackTransaction("SaveReserve");
									}
								}
							}///result.issuccess .severity=success
						}///validatepagecontrol
					}///access
					else
					{
						string tempStr = "NoStockAreaAccess";
						LoadLocalString(ref tempStr, tempStr);
						OpenMessageBox( tempStr );		
					}///noaccess
				}///data notfound
			}///null

			return result;
		}

		public Result ReserveAll()
		{
			// Closes the modal view, passing the name RunTheReserve.
			return CloseModalView("RunTheReserve");
		}

		public Result RunTheReserve()
		{
			// Marks the reserve quantity as specified before SaveReserve runs, so the save reads
			// true for ReserveQtySpecified.
			SaveStateValue("ReserveQtySpecified",true);
			return SaveReserve();
		}
		

		
		
		public Result ReserveAvailable()
		{
			// Closes the modal view, passing the name RunTheReserveAvailable.
			return CloseModalView("RunTheReserveAvailable");
		}

		public Result RunTheReserveAvailable()
		{
			Result result = Result.Success;

			
			// QtyAvailable is the amount AddReserve reported on the failed attempt, read back
			// through ToString and parsed as a double.
			double qtyAvailable = double.Parse((GetStateValue("QtyAvailable")).ToString());
				
			try
			{
				IPartReserveTransaction reserveTrans = (IPartReserveTransaction)CompList.GetByID(m_RES_TRANSACTION);
				if (reserveTrans != null)
				{
					// The available quantity is divided by QuantityPerUOI when that value is above
					// 1, otherwise by 1. Example: 24 available with 12 per UOI sets Quantity to 2;
					// with QuantityPerUOI 1 or 0 it stays 24.
					double convert = 1;
					if (reserveTrans.StockInformation.QuantityPerUOI > 1)
					{
						convert = reserveTrans.StockInformation.QuantityPerUOI;
					}

					reserveTrans.Quantity= qtyAvailable/convert;
				}
			}
			catch (Exception exp)
			{
				// An exception here is only shown; SaveReserve still runs below with whatever
				// quantity the transaction holds.
				OpenErrorBox(exp);
			}
		
			result = SaveReserve();

			return result;
		}
		

		/// <summary>
		/// Validates and saves the return-from-reserve transaction held under m_RFR_TRANSACTION,
		/// loading its lookups the same way as the reserve save.
		/// </summary>
		public Result SaveReturnFromReserve()
		{
			Result result = Result.Success;
			IReturnFromReserveTransaction returnFromReserveTrans = (IReturnFromReserveTransaction)CompList.GetByID(m_RFR_TRANSACTION);

			if (returnFromReserveTrans != null)
			{
				returnFromReserveTrans.StockArea.IsDeleted = 0;
				result = returnFromReserveTrans.StockArea.LoadByID();
				returnFromReserveTrans.StockInformation.StockArea = returnFromReserveTrans.StockArea;
				returnFromReserveTrans.StockInformation.StockLocation.IsDeleted = 0;
				returnFromReserveTrans.StockInformation.StockLocation.StockArea = returnFromReserveTrans.StockArea;
						
				result += returnFromReserveTrans.StockInformation.StockLocation.LoadByID();
				returnFromReserveTrans.Part.IsDeleted = 0;//IsDeleted is required
				returnFromReserveTrans.StockInformation.Part.PartNumber = returnFromReserveTrans.Part.PartNumber;
				returnFromReserveTrans.StockInformation.Part.IsDeleted = 0;
				result += returnFromReserveTrans.StockInformation.Part.LoadByID();
				returnFromReserveTrans.StockInformation.IsDeleted = 0;
				result += returnFromReserveTrans.StockInformation.LoadByID();

				if (result.IsNoDataFound)
				{
					string tempStr = "NoAreaPartLoc";
					LoadLocalString(ref tempStr, tempStr); 
					SetValidationMessage("ebPartNumber", tempStr);
				}
				else
				{
					if (HaveStockAreaAccRight((returnFromReserveTrans.StockArea.StockAreaKey)))
					{
						if (ValidatePageControls())
						{
							result += ValidateChildApplets();
							if (result.IsSuccess && result.Severity == ResultSeverity.Success)
							{
								// The location, same-location and quantity checks all run, so
								// every failing field gets its message before the save is skipped.
								bool everythingIsFine = true;
								
								//validation for locations required
								if (returnFromReserveTrans.StockArea.LocationsRequired)
								{
									string locationName = returnFromReserveTrans.StockInformation.StockLocation.LocationName;
									if (locationName == null || locationName.Trim().Length == 0)																		
									{
										string tempStr = "LocationRequired";
										LoadLocalString(ref tempStr, tempStr); 
										SetValidationMessage("ebLocationName", tempStr);
										everythingIsFine = false;
									}
								}
		
								//second validation to make sure that they are returning to same location
								if (returnFromReserveTrans.StockInformation.StockInformationKey != returnFromReserveTrans.FromTransactionNumber.StockInformation.StockInformationKey)
								{									
									string tempStr = "MustReturnSameLocation";
									LoadLocalString(ref tempStr, tempStr); 
									SetValidationMessage("ebStockArea", tempStr); 
									everythingIsFine = false;
								}
								
								//validation to see that what their return quantity entered > reserve qty available
								double returnQty = returnFromReserveTrans.Quantity;
								// What can still be returned is the reserved quantity minus what
								// was issued and already returned. Example: reserved 10, issued 3,
								// returned 2 leaves 5, so entering 6 is rejected with 5 in the
								// message.
								double reserveAvailable = returnFromReserveTrans.FromTransactionNumber.Quantity - (returnFromReserveTrans.FromTransactionNumber.QuantityIssued +returnFromReserveTrans.FromTransactionNumber.QuantityReturned);
								if (returnQty > reserveAvailable)
								{									
									everythingIsFine = false;
									
									string tempStr = "ReturnQuantityExceedsAvailable";
									result += LoadLocalString(ref tempStr, tempStr, reserveAvailable.ToString()); 
									result += SetValidationMessage("ebQuantity", tempStr); 
								}
								

								if (everythingIsFine)
								{
									try
									{
										returnFromReserveTrans.BeginTransaction("SaveReturnReserve");
										returnFromReserveTrans.ProcessCollectionsRecursively = true;

										double qtyToReturn = 0.0;
										// AddReturnFromReserve fills qtyToReturn. That value is
										// kept as OriginalQty, with the part's stock unit code,
										// before success is known, so RunTheReserveReturnAgain can
										// reuse it.
										result = returnFromReserveTrans.AddReturnFromReserve(ref qtyToReturn);
										
										SaveStateValue("OriginalQty",qtyToReturn);
										SaveStateValue("PartsUOM",returnFromReserveTrans.Part.StockUnitOfMeasure.Code);
										
										if (result.IsSuccess)
										{
											result += returnFromReserveTrans.CommitTransaction("SaveReturnReserve");
											if (result.IsSuccess)
											{
												SaveStateValue("TransactionType", "Return From Reserve");
												SaveStateValue("TransactionNumber", returnFromReserveTrans.TransactionNumber);
												SaveStateValue("Quantity", returnFromReserveTrans.Quantity.ToString());
												result += SetViewPage(PagePath + "/PostAddTransaction.aspx");
											}
										}
										else
										{
											// Result code 68000 opens the modal page
											// QtyMoreForRFR.aspx, whose follow-up is
											// ReturnOriginalReserveQty. Code 67890 puts a message
											// on the part number field. The rollback runs in every
											// failure case.
											if (result.Code == 68000)
											{
												result = OpenModalWindow(PagePath + "/QtyMoreForRFR.aspx",630, 286, "Choose an option");
											}
											if (result.Code == 67890)
											{
												result = Page.AddCommand( new CmdSetValidationMsg("ebPartNumber", "This Part is not stored in this location") );
											}
											
											result += returnFromReserveTrans.RollBackTransaction("SaveReturnReserve");
										}
									}
									catch (Exception exp)
									{
										OpenErrorBox(exp);
										result += returnFromReserveTrans.RollBackTransaction("SaveReturnReserve");
									}
								}///everything is fine is true
							}///result is success and severity is success
						}///validatepagecontrol is true
					}///HaveStockAreaAccRight
					else
					{
						string tempStr = "NoStockAreaAccess";
						LoadLocalString(ref tempStr, tempStr);
						OpenMessageBox( tempStr );		
					}
				}///not data found
			}///returnFromReserveTrans is null!

			return result;
		}

		
		public Result ReturnOriginalReserveQty()
		{
			// Closes the modal view, passing the name RunTheReserveReturnAgain.
			return CloseModalView("RunTheReserveReturnAgain");
		}

		public Result RunTheReserveReturnAgain()
		{
			Result result = Result.Success;

			// OriginalQty is the amount AddReturnFromReserve reported, parsed back to a double.
			double originalRTRQty = double.Parse((GetStateValue("OriginalQty")).ToString());
				
			try
			{
				IReturnFromReserveTransaction returnReserveTrans = (IReturnFromReserveTransaction)CompList.GetByID(m_RFR_TRANSACTION);
				if (returnReserveTrans != null)
				{
					// The quantity is assigned directly, with no QuantityPerUOI division as the
					// reserve rerun does.
					returnReserveTrans.Quantity= originalRTRQty;
				}
			}
			catch (Exception exp)
			{
				OpenErrorBox(exp);
			}
		
			// The save runs even if the lookup above threw, in which case the quantity is left
			// unchanged.
			result = SaveReturnFromReserve();

			return result;
		}



	}
}
