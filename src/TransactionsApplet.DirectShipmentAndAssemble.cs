/*
 * Saves direct shipments, returns from direct shipments and kit assemblies, and moves the user
 * from the assemble or disassemble setup page to the kit parts page. Each save takes its
 * transaction component from CompList by a fixed id. It reloads the stock area and part, checks
 * page controls, child applets and stock area access, and then wraps the business add in a named
 * Begin/Commit/RollBack transaction. Saves that end on PostAddTransaction.aspx first store
 * TransactionType, TransactionNumber and Quantity in state for that page. State also links calls
 * across requests: SaveReturnFromDirectShipment stores QtyAvailable, which RunTheDirectReturnAgain
 * later reads, and OpenNextPage stores the assemble or disassemble quantity before switching
 * pages.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Data;
using Welririx.Security;
using Welririx.Asset.AssetBaseBO;
using Welririx.Inventory.ItemMove;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Inventory.Transactions;
using Welririx.Project;
using Welririx.Purchasing.MaterialsManagement;
using Welririx.Purchasing; 
using Welririx.Inventory;
using Welririx.Procurement;
using Welririx.Reporting;
using Welririx.Reporting.Core;
using Welririx.Search;
using Welririx.Resource;
using Welririx.Resources;
using Welririx.CompanyInformation;  
using Welririx.Staffing;
using Welririx.Organization.CompanyBaseBO;
using Welririx.CostTracking;
using Welririx.CRM;
using Welririx.WorkManagement;


namespace Welririx.Inventory.Transactions
{
	public partial class TransactionsApplet : TransactionBaseApplet
	{
						


		#region Actions		



		/// <summary>
		/// Saves a receipt and a matching issue of the same part as one direct shipment. Validation
		/// gates run in order, and any of them can turn isValid off: requisition, single cost
		/// target, PO line and delivery, vendor catalog, then requisition issue rules. A failed
		/// gate shows its message and nothing is written. If either component is absent from
		/// CompList, Success is returned and nothing happens.
		/// </summary>
		public Result SaveDirectShipment()
		{
			Result result = Result.Success;
			// Starts true so the later gates still run when no requisition is chosen; each gate
			// can only switch it off.
			bool isValid	= true;

			IReceiptTransaction receiptTransaction	= (IReceiptTransaction) CompList.GetByID( m_REC_TRANSACTION );
			IIssueTransaction issueTransaction		= (IIssueTransaction)	CompList.GetByID( m_ISS_TRANSACTION );
				
			// The same name must be passed to BeginTransaction, CommitTransaction and
			// RollBackTransaction below.
			string DSTransactionName = "SaveReceiptTrans";

			if ( issueTransaction != null && receiptTransaction != null )
			{
				// The stock area and part are reloaded by ID with IsDeleted set to 0, and their
				// load results are folded into result, so a failed load stops the success check
				// further down.
				receiptTransaction.StockArea.IsDeleted = 0;
				result = receiptTransaction.StockArea.LoadByID();

				receiptTransaction.Part.IsDeleted = 0;
				result += receiptTransaction.Part.LoadByID();

				if ( ValidatePageControls() )
				{

					// The save goes on only when the combined result is successful and its
					// severity is exactly Success, so a warning from any load or child applet also
					// stops it.
					result += ValidateChildApplets();         



					if ( result.IsSuccess && result.Severity == ResultSeverity.Success )
					{
						// Access is checked against the key of the stock area just loaded; without
						// access, only the NoStockAreaAccess message is shown.
						if ( HaveStockAreaAccRight( receiptTransaction.StockArea.StockAreaKey ) )
						{
							try
							{
								// Check if the REQ LOV and REQ LI LOV has value
								if ( GetControlValueContaining("ebRequisition") != null && GetControlValueContaining("ebRequisitionLineItem") != null )
								{
									// Load the Request Line Item so we use it to validate the requisition transaction
									result = issueTransaction.RequisitionLineItem.LoadByID();

									// Retrieve Requisition info from the CW ui_controls
									int reqNo		= Converter.CastToInt( GetControlValue("ebRequisition") );
									int reqLineNo	= Converter.CastToInt( GetControlValue("ebRequisitionLineItem") );

									// Get our validity on the Requisition and Line item
									string validationMessage = "";
									bool errorMsgIsPrompt = false;
									// The requisition, its line and the receipt part number are
									// checked together; the verdict and its text come back through
									// the out parameters and drive the message box below.
									result += ValidateRequisition_IssueTransaction( reqNo, reqLineNo, receiptTransaction.Part.PartNumber, out isValid, out validationMessage, out errorMsgIsPrompt );

									if ( !isValid )
									{
										// Shows the returned text as is; with isValid false, all
										// remaining gates and the save are skipped.
										result += OpenMessageBox( validationMessage );                 
									}
								}

								if ( isValid )
								{
									// At most one of the Work Order, Group Project and ServiceRequest may have a value.
									// WO -1 GP -1 SR -1. OK
									// WO	# GP -1 SR -1. OK
									// WO -1 GP	# SR -1. OK
									// WO -1 GP -1 SR #. OK
									// More than one of the 3 values has a value. ERROR
									if ( issueTransaction.WorkOrder.WorkOrderNumber > 1 && 
										issueTransaction.GroupProject.GroupProjectKey <= 1 && issueTransaction.ServiceRequestNumber.ServiceRequestNumber <= 1 )
									{
									}
									else if ( issueTransaction.WorkOrder.WorkOrderNumber <= 1 &&
										issueTransaction.GroupProject.GroupProjectKey > 1 && issueTransaction.ServiceRequestNumber.ServiceRequestNumber <= 1 )
									{
									}
									else if ( issueTransaction.WorkOrder.WorkOrderNumber <= 1 &&
										issueTransaction.GroupProject.GroupProjectKey <= 1 && issueTransaction.ServiceRequestNumber.ServiceRequestNumber > 1 )
									{

									}
									else if ( issueTransaction.WorkOrder.WorkOrderNumber > 1 ||
										issueTransaction.GroupProject.GroupProjectKey > 1 || issueTransaction.ServiceRequestNumber.ServiceRequestNumber > 1 )
									{
										// Reached only when two or three targets are above 1, for
										// example WorkOrderNumber 5 with GroupProjectKey 3. Values
										// of 1 or less count as empty, so when all three are empty
										// no branch matches and the save goes on with no cost
										// target.
										string strErrorMsg = "FillOneBox"; 
										// The key is passed by reference, and the localized text
										// comes back in the same variable; the same pattern is
										// used for every message in this file.
										this.LoadLocalString( ref strErrorMsg, strErrorMsg );

										// The error is attached to the work order field rather
										// than shown in a box.
										CmdSetValidationMsg validationCommand	= new CmdSetValidationMsg ("ebWorkOrderNumber", strErrorMsg);
										Page.AddCommand                         (validationCommand);
										isValid = false;
									}
								}

								if ( isValid )
								{
									// The defaults are the same values the checks below treat as
									// empty, so a control with no value counts as not entered.
									int purchaseOrder = 1;
									int poLineItem = 0;
									int delivery = 0;
									if ( GetControlValue("ebPurchaseOrder") != null )
									{
										// This is a direct unboxing cast, so the control must hold
										// an int; any other type throws InvalidCastException,
										// which the outer catch reports before rolling back.
										purchaseOrder = (int) GetControlValue("ebPurchaseOrder");
									}
									if ( GetControlValue("ebPOLineItem") != null )
									{
										poLineItem = (int) GetControlValue("ebPOLineItem");
									}
									if ( GetControlValue("ebPODelivery") != null )
									{
										delivery = (int) GetControlValue("ebPODelivery");
									}

									if ( purchaseOrder > 1 && poLineItem > 0 && delivery > 0 )
									{
										if ( isValid )
										{
											// The receipt is passed by reference; a false return
											// rejects the PO line and delivery pair.
											if ( !DoesDeliveryHavePOLineItem(ref receiptTransaction) )
											{
												isValid = false;
												string strMessage = "Invalid_Delivery_POLineItem";
												LoadLocalString(ref strMessage , strMessage);
												OpenMessageBox( strMessage );
											}																						
										}

										if ( isValid )
										{													
											// Loads the PO item by key so that its catalog part
											// number can be compared with the receipt part.
											receiptTransaction.PurchaseOrderItem.LoadByKey();

											// A null or empty catalog part number is an error in
											// its own right. Otherwise the two part numbers must
											// be equal under C# string equality, which is ordinal
											// and case-sensitive.
											if(receiptTransaction.PurchaseOrderItem.PartCatalog.PartNumber != null && receiptTransaction.PurchaseOrderItem.PartCatalog.PartNumber != "" )
											{
												if ( receiptTransaction.Part.PartNumber != receiptTransaction.PurchaseOrderItem.PartCatalog.PartNumber )
												{
													isValid = false;
													string strMessage = "POPartNotMatchReceiptPart"; 
													LoadLocalString(ref strMessage , strMessage);
													OpenMessageBox( strMessage );
												}
											}
											else
											{
												isValid = false;
												string strMessage = "RequisitionLIPartRequired"; 
												LoadLocalString(ref strMessage , strMessage);
												OpenMessageBox( strMessage );
											}
										}									
									}
									else if ( purchaseOrder > 1 || poLineItem != 0 || delivery != 0 )
									{
										// Catches any partial PO, line and delivery entry.
										isValid = false;
										string strMessage = "PO_POLineItem_Delivery"; 
										LoadLocalString(ref strMessage , strMessage);
										OpenMessageBox( strMessage );
									}
								}

								// Validate Vendor Catalog Exists
								if ( isValid )
								{
									// The vendor catalog and vendor codes are copied onto the
									// receipt before they are checked, so the receipt carries them
									// even when the catalog is blank.
									string vendorCatalog	= Converter.CastToString( GetControlValueContaining("ebVendorCatalog") );	
									string vendor			= Converter.CastToString( GetControlValueContaining("ebVendor") );
									receiptTransaction.VendorCatalog.VendorPartNumber = vendorCatalog;
									receiptTransaction.Vendor.Code = vendor;                                                           
  
									// A blank catalog skips this check. A catalog entered without
									// a vendor is always reported missing, because the lookup
									// needs the loaded vendor's key.
									if ( vendorCatalog.Length > 0 )
									{
										bool vendorCatalogMissing = true;

										if ( receiptTransaction.Vendor.Code.Length > 0  )
										{
											result	= receiptTransaction.Vendor.Load();
											if ( result.IsSuccess && !result.IsNoDataFound )
											{
												receiptTransaction.VendorCatalog.VendorPartNumber	= vendorCatalog;
												receiptTransaction.VendorCatalog.IsDeleted			= 0;
												// The catalog is looked up by its vendor part number
												// under the key of the vendor just loaded.
												receiptTransaction.VendorCatalog.Vendor.VendorKey	= receiptTransaction.Vendor.VendorKey;
												result								+= receiptTransaction.VendorCatalog.LoadByID();
												
												if ( result.IsSuccess && !result.IsNoDataFound ) 
												{
													vendorCatalogMissing = false;
												}
											}

										}
										// The message goes on the ebVendorCatalog field rather
										// than into a box.
										if ( vendorCatalogMissing )
										{
											isValid = false;
											string vendorCatalogNotExist = "VendorCatalogDoesNotExist";
											result += LoadLocalString( ref vendorCatalogNotExist , vendorCatalogNotExist );
											result += SetValidationMessage( "ebVendorCatalog", vendorCatalogNotExist );
										}
									}
								}

								// Validate Issue transaction is allowed when Requisition is still Pervasive for local site and when a Master/Source site
								// issues and another site receives the issued item. Pervosive Requisition has to be completed to complete all issue transactions
								if ( isValid )
								{
									isValid = IssueValidForRequisition( issueTransaction );
								}
								                  
								
								if ( isValid )
								{
									// Both the receipt add and the issue add run between this
									// begin and the commit or rollback called on the receipt.
									receiptTransaction.BeginTransaction( DSTransactionName );
									receiptTransaction.ProcessCollectionsRecursively = true;
								
									result	= receiptTransaction.AddDirectShipment();
                                                                      
									if ( result.IsSuccess )
									{
										issueTransaction.ProcessCollectionsRecursively = true;
										// The issue mirrors the receipt: its quantity is the
										// number received, it takes the receipt's area, part,
										// user, time, location, comments and budget keys, and it
										// records the receipt's transaction number.
										issueTransaction.Quantity		= receiptTransaction.NumberReceived;
										issueTransaction.StockArea		= receiptTransaction.StockArea;
										issueTransaction.Part			= receiptTransaction.Part;
										issueTransaction.TransactionBy	= receiptTransaction.TransactionBy;
										issueTransaction.TransactionDateTime	= receiptTransaction.TransactionDateTime;
										issueTransaction.TransactionLocation	= receiptTransaction.TransactionLocation;
										issueTransaction.Comments		= receiptTransaction.Comments;
										issueTransaction.SourceBudgetKey	    = receiptTransaction.SourceBudgetKey;
										issueTransaction.DestinationBudgetKey	= receiptTransaction.DestinationBudgetKey;
										issueTransaction.ReceiptTransactionNumber.TransactionNumber	= receiptTransaction.TransactionNumber;
										
										// Guards against decimal division by zero; with
										// NumberReceived 0 the issue keeps its current UnitCost.
										// For example, UnitCost 10, Quantity 2 and NumberReceived
										// 4 give 10 × 2 / 4 = 5 per issued unit.
										if( receiptTransaction.NumberReceived != 0 )
										{
											issueTransaction.UnitCost					= receiptTransaction.UnitCost * (decimal)receiptTransaction.Quantity / (decimal)receiptTransaction.NumberReceived;
										}
										
										result						= issueTransaction.AddDirectShipment( receiptTransaction.TransactionNumber);
																			
										if ( result.IsSuccess )
										{
											// Under Auto Record, a usage record goes to the first
											// target above 1, checked in the same order as the
											// single-target rule, so at most one record is added.
											string costingMethod = GetCreateIssueMaterialCostingMethod( issueTransaction );
											
											if ( costingMethod == "Auto Record" )
											{
												if ( issueTransaction.WorkOrder.WorkOrderNumber > 1 )
												{
													result += AddWorkOrderNewMaterialUsageAutoRecord( issueTransaction, true );													
												}
												else if ( issueTransaction.GroupProject.GroupProjectKey > 1 )
												{
													result += AddGroupProjectNewMaterialUsageAutoRecord( issueTransaction, true );													
												}
												else if ( issueTransaction.ServiceRequestNumber.ServiceRequestNumber > 1 )
												{
													result += AddServiceRequestNewMaterialUsageAutoRecord( issueTransaction, true );													
												}																
											}		
										}
										else
										{
											// result is passed by reference, and its value after
											// this call decides between commit and rollback below.
											ProcessFailedIssueTransaction( ref result );
										}

									}
									
									// The commit happens only when the receipt, the issue and any
									// auto-record step have all succeeded.
									if ( result.IsSuccess )
									{
										result						+= receiptTransaction.CommitTransaction( DSTransactionName );

										if ( result.IsSuccess )
										{										
											SaveStateValue( "TransactionType", "Direct Shipment" );
											SaveStateValue( "TransactionNumber", receiptTransaction.TransactionNumber);

											SaveStateValue( "Quantity", receiptTransaction.Quantity.ToString() );
									
											result						+= SetViewPage(PagePath + "/PostAddTransaction.aspx");									
										}									
									}
									else
									{
										// The codes are tested on the result after the rollback
										// outcome has been added. The tests are separate ifs, and
										// some replace result, so a later test sees the replaced
										// value.
										result						+= receiptTransaction.RollBackTransaction( DSTransactionName );
										if ( result.Code == 67990 )          
										{                                                                                                                                             
											// result becomes the AddCommand outcome, which is what
											// the method returns.
											result = Page.AddCommand( new CmdSetValidationMsg( "ebUnitCost", "UnitCost or Packing Slip Number must be entered" ) );
										} 

										if ( result.Code == 1078999 )
										{
											OpenMessageBox( result.Description );																						
										}

										if ( result.Code == 1254996 )
										{                                                                                                                                             
											string strMessage = "QuantitiesNotMatch";
											LoadLocalString( ref strMessage, strMessage );
											result = OpenMessageBox( strMessage );
										} 

										if ( result.Code == 1254994 )
										{                                                                                                                                                                                                                                                                                                                                                                                                                                                           
											string strMessage = "TrackedPartsRequired";
											LoadLocalString( ref strMessage, strMessage );
											result = OpenMessageBox( strMessage );
										} 

										if ( result.Code == 1254995 )
										{
											result = OpenMessageBox( result.Description );
										} 
										
										
									}
								}
							}
							catch ( Exception ex )
							{
								OpenErrorBox( ex );
								// Any exception in the try block is shown and then followed by a
								// rollback of the named transaction.
								result						+= receiptTransaction.RollBackTransaction( DSTransactionName );
							}
						}
						else
						{
							string strMessage = "NoStockAreaAccess"; 
							LoadLocalString( ref strMessage, strMessage);
							this.OpenMessageBox( strMessage);
						}
					}						
				}
			}
			return result;
		}


		/// <summary>
		/// Returns to the vendor items that came in by direct shipment. Unlike the direct shipment
		/// save, stock area access is checked before page validation. The FromResourceUsage and
		/// costing method values decide the quantity limit, the cost record update and where the
		/// user lands afterwards.
		/// </summary>
		public Result SaveReturnFromDirectShipment()
		{ 
			Result result				= Result.Success;
			IReturnToVendorTransaction returnToVendorTransaction = (IReturnToVendorTransaction) CompList.GetByID( m_RTV_TRANSACTION );

			if ( returnToVendorTransaction != null )
			{

				returnToVendorTransaction.StockArea.IsDeleted = 0;
				result = returnToVendorTransaction.StockArea.LoadByID();

				returnToVendorTransaction.Part.IsDeleted = 0;
				result += returnToVendorTransaction.Part.LoadByID();
				
				if ( HaveStockAreaAccRight( returnToVendorTransaction.StockArea.StockAreaKey ) )
				{
					if ( ValidatePageControls() )
					{
						result += ValidateChildApplets();         
						
						if ( result.IsSuccess && result.Severity == ResultSeverity.Success )
						{
							bool reopenPO = false;
							// The checkbox value is used only when it is a bool; anything else
							// leaves reopenPO false.
							object reopenPOControlValue = GetControlValueContaining("cbReopenPO");
							if (reopenPOControlValue is bool)
							{
								reopenPO = (bool) reopenPOControlValue;						
							}
				
							// The value is unboxed straight from state, so IssueQtySpecified must
							// hold a bool before this save runs.
							bool isIssueQtyDefined       = (bool)GetStateValue ("IssueQtySpecified");
							try
							{
								returnToVendorTransaction.BeginTransaction( "ReturnFromDS" );
								returnToVendorTransaction.ProcessCollectionsRecursively = true;
								
								// The costing method is looked up by the original direct
								// shipment's transaction number.
								String costingMethod = GetReturnVendorMaterialCostingMethod( returnToVendorTransaction.DirectShipmentTransactionNumber.TransactionNumber );
								bool isFromResourceUsage = (bool)GetStateValue("FromResourceUsage");

								// Under Check Issues, outside resource usage, a return cannot
								// exceed the uncosted parts. For example, 10 total and 7 used
								// leave 3; returning 4 puts the message on ebQuantity, rolls back
								// and returns early.
								if ( !isFromResourceUsage && costingMethod == "Check Issues" )
								{
									double totalParts = 0;
									double usedParts = 0;
                                    result += GetPartsQuantity( "RTV", out totalParts, out usedParts );

									double UnCosted = totalParts - usedParts;

									if ( returnToVendorTransaction.Quantity > UnCosted )
									{
										string strErrorMessage = "The quantity to be returned {" + returnToVendorTransaction.Quantity + "} must not exceed the quantity uncosted {" + UnCosted + "}.";
										result = Page.AddCommand( new CmdSetValidationMsg( "ebQuantity", strErrorMessage ) );
										result += returnToVendorTransaction.RollBackTransaction( "ReturnFromDS" );
										return result;
									}
								}
					
								double quantityAvailable = 0;
								// The available quantity filled in by the add is stored in
								// QtyAvailable before the result is checked, so the retry path can
								// read it even after a failure.
								result = returnToVendorTransaction.AddReturnFromDirectShipment( ref quantityAvailable, isIssueQtyDefined, reopenPO );
								SaveStateValue("QtyAvailable", quantityAvailable);
									
								if ( result.IsSuccess )
								{
									result += returnToVendorTransaction.CommitTransaction( "ReturnFromDS" );

									if ( isFromResourceUsage || costingMethod == "Auto Record" )
									{
										bool matCostUpdateSuccessful = true;
										// This runs after the commit, and its out flag gates the
										// navigation below.
										result += UpdateOrDeleteMaterialCostRecord( returnToVendorTransaction.DirectShipmentTransactionNumber.TransactionNumber, returnToVendorTransaction.NumberReturned, costingMethod, out matCostUpdateSuccessful );
										
										if ( result.IsSuccess )
										{
											if ( matCostUpdateSuccessful )
											{
												if ( isFromResourceUsage )
												{										
													string parentAppletID = (string) GetStateValue("ParentAppletID");
													// The first ':'-separated segment of the parent id
													// is used as the applet name; for example, "A:B"
													// yields "A".
													string [] appletID = parentAppletID.Split(':');

													bool isFromWorkOrder	 = (bool)GetStateValue("IsFromWorkOrder");
													bool isFromGroupProject	 = (bool)GetStateValue("IsFromGroupProject");
													bool isFromServiceRequest = (bool)GetStateValue("IsFromServiceRequest");

													// All three flags close the view the same way; when
													// none is set, nothing closes.
													if ( isFromWorkOrder )
													{									
														result += CloseModalView( parentAppletID, appletID[0], "OnSaveReturnFromIssueForm");
													}
													else if ( isFromGroupProject )
													{
														result += CloseModalView( parentAppletID, appletID[0], "OnSaveReturnFromIssueForm" );
													}
													else if ( isFromServiceRequest )
													{
														result += CloseModalView( parentAppletID, appletID[0], "OnSaveReturnFromIssueForm");
													}
												}
												else if ( costingMethod == "Auto Record" )
												{
													SaveStateValue( "TransactionType", "Return From Direct Shipment" );
													SaveStateValue( "TransactionNumber", returnToVendorTransaction.TransactionNumber );
													SaveStateValue( "Quantity", returnToVendorTransaction.Quantity.ToString() );


													result += SetViewPage( PagePath + "/PostAddTransaction.aspx" );
												}
											}
										}
									}
									else
									{
										// Any other costing method outside resource usage goes
										// straight to the post-add page.
										SaveStateValue( "TransactionType", "Return From Direct Shipment" );
										SaveStateValue( "TransactionNumber", returnToVendorTransaction.TransactionNumber);
										SaveStateValue( "Quantity", returnToVendorTransaction.Quantity.ToString() );
										
										result += SetViewPage(PagePath + "/PostAddTransaction.aspx");
									
									}								
								}
								else
								{
									result += returnToVendorTransaction.RollBackTransaction( "ReturnFromDS" );
									
									if ( result.Code == 68000 )
									{
										// For this code, a child TransactionsApplet is opened with
										// this instance id, the QtyAvailable saved above and a
										// prompt text.
										result += CallChildApplet("Welririx.Inventory.Transactions.TransactionsApplet", null, new object[]{ VContext.InstanceId, (double)GetStateValue("QtyAvailable"),"Choose an option" });
									}

									if ( result.Code == 1254996 ) 
									{
										string strMessage = "QuantitiesNotMatch";
										LoadLocalString( ref strMessage, strMessage);
										result = OpenMessageBox( strMessage);
									}

									if ( result.Code == 1254994 ) 
									{
										string strMessage = "TrackedPartsRequired";
										LoadLocalString( ref strMessage, strMessage);
										result = OpenMessageBox( strMessage);
									}

								}

							}
							catch ( Exception ex )
							{
								OpenErrorBox( ex );
								result += returnToVendorTransaction.RollBackTransaction( "ReturnFromDS" );
							}
						}
					}
				}
				else
				{
					string strMessage = "NoStockAreaAccess"; 
					LoadLocalString( ref strMessage, strMessage);
					this.OpenMessageBox( strMessage );
				}
			}

			return result;

		}

		/// <summary>
		/// Shows in ebTotalCost the return quantity times the unit cost of the original direct
		/// shipment; for example, 3 × 12.50 gives 37.50.
		/// </summary>
		public Result CalculateTotalCostOfDirect()
		{
			Result result   = Result.Success;
			int dsTranNbr	= 0;
			double quantity = 0;
			decimal unitCost= new decimal(0);
			decimal	totalCost= new decimal(0);

			IReturnToVendorTransaction returnToVendorTransaction = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);			
			
			if ( returnToVendorTransaction != null )
			{
				// Transaction numbers of 1 or less, and quantities of 0 or less, stay at 0, so the
				// lookup uses transaction 0 and the total becomes 0.
				if ( returnToVendorTransaction.DirectShipmentTransactionNumber.TransactionNumber > 1 )
				{
					dsTranNbr = returnToVendorTransaction.DirectShipmentTransactionNumber.TransactionNumber;
				}
				if ( returnToVendorTransaction.Quantity > 0 )
				{
					quantity = returnToVendorTransaction.Quantity;
				}

				ITransactionListing dsRecord = (ITransactionListing) ServerApplication.NewComponent("Welririx.Inventory.TransactionListing", null, CurrentUser);

				if ( dsRecord != null )
				{
					dsRecord.TransactionNumber = dsTranNbr;
					result = dsRecord.LoadByKey();
				}
			
				// The field is set only when the record is found; otherwise it keeps its old value
				// and the load result is returned.
				if ( result.IsSuccess && !result.IsNoDataFound )
				{
					unitCost				= dsRecord.UnitCost;
					totalCost				= (decimal)quantity * unitCost;
					result					= SetControlValue("ebTotalCost", totalCost );
				}
			}

			return result;
		}


		/// <summary>
		/// Closes this modal view and asks the parent applet to run RunTheDirectReturnAgain.
		/// </summary>
		public Result ReturnOriginalDirectShipment()
		{
			string parentAppletID = (string) GetStateValue("ParentAppletID");

			return CloseModalView( parentAppletID, "Welririx.Inventory.Transactions.TransactionsApplet", "RunTheDirectReturnAgain");
		}

		/// <summary>
		/// Retries the return with the quantity set to the QtyAvailable stored by the failed save.
		/// </summary>
		public Result RunTheDirectReturnAgain()
		{
			Result result = Result.Success;

			// This parse runs outside the try block, so QtyAvailable must be in state and parse as
			// a double, or the exception leaves this method.
			double quantity = double.Parse((GetStateValue("QtyAvailable")).ToString());

			try
			{
				IReturnToVendorTransaction returnToVendorTransaction = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);

				if ( returnToVendorTransaction != null )
				{
					returnToVendorTransaction.Quantity = quantity;
				}
			}

			catch ( Exception ex )
			{
				OpenErrorBox( ex );
			}

			// The save runs even when setting the quantity threw, after the error box has been
			// shown.
			result = SaveReturnFromDirectShipment();

			return result;
		}


		public Result OpenDirectShipment()
		{
			string stockArea = (string) GetControlValueContaining("ebStockArea");
			string part		 = (string) GetControlValueContaining("ebPartNumber");

			// The lookup receives the stock area and part entered on the page, and
			// SystemPopupClosed is called when it closes.
			return CallChildApplet("Welririx.Inventory.Transactions.DirectShipmentLookupApplet", new EventDelegate (this.SystemPopupClosed), stockArea, part);
		}

		/// <summary>
		/// Saves a kit assembly from the stock information chosen on the setup page and the kit
		/// tables kept in state.
		/// </summary>
		public Result SaveAssemble()
		{
			Result result = Result.Success; 
						 
			IAssembleTransaction assembleTransaction		= (IAssembleTransaction)CompList.GetByID( m_ASS_TRANSACTION );

			if (assembleTransaction != null)
			{
				assembleTransaction.StockArea.IsDeleted					= 0;
				result = assembleTransaction.StockArea.LoadByID();

				// The stock information and its location share the loaded area object, so the
				// location and stock record load under that area.
				assembleTransaction.StockInformation.StockArea			= assembleTransaction.StockArea;
				assembleTransaction.StockInformation.StockLocation.IsDeleted = 0;
				assembleTransaction.StockInformation.StockLocation.StockArea = assembleTransaction.StockArea;
				result													+= assembleTransaction.StockInformation.StockLocation.LoadByID();
				assembleTransaction.StockInformation.Part.IsDeleted		= 0;
				result													+= assembleTransaction.StockInformation.Part.LoadByID();
				assembleTransaction.StockInformation.IsDeleted			= 0;
				result													+= assembleTransaction.StockInformation.LoadByID();


				// A not-found flag on the combined result from the four loads puts NoAreaPartLoc
				// on ebPartNumber, and nothing is saved.
				if (result.IsNoDataFound == true)
				{
					string errorMessage = "NoAreaPartLoc";
					this.LoadLocalString( ref errorMessage, errorMessage );	
					this.SetValidationMessage( "ebPartNumber", errorMessage );
				}
				else if ( HaveStockAreaAccRight( assembleTransaction.StockInformation.StockArea.StockAreaKey ) )
				{
					// With as, a missing entry or one of another type becomes null, and that null
					// is passed on to AddAssemble.
					Hashtable oKitStockInfo = GetStateValue("oKitStockInfo") as Hashtable;
					Hashtable oKitPartQty	= GetStateValue("oKitPartQty") as Hashtable;

					if ( result.IsSuccess && ValidatePageControls() )
					{
						result += ValidateChildApplets();
						
						if ( result.IsSuccess && result.Severity == ResultSeverity.Success )
						{
							try
							{
								// Tracked parts are handed over only when present in state, and
								// before the transaction opens.
								if (GetStateValue( "SV_ASSEMBLEDTRACKEDPARTS") != null)
								{
									Hashtable assembleTrackedParts	= (Hashtable) GetStateValue("SV_ASSEMBLEDTRACKEDPARTS");
									assembleTransaction.SetAssembleTrackedParts( assembleTrackedParts );
								}
								assembleTransaction.BeginTransaction( "SaveAssemble" );
								assembleTransaction.ProcessCollectionsRecursively = true;

								result					= assembleTransaction.AddAssemble( oKitStockInfo, oKitPartQty );
								
								if ( result.IsSuccess )
								{
									result						+= assembleTransaction.CommitTransaction( "SaveAssemble" );

									if ( result.IsSuccess )
									{
										SaveStateValue( "TransactionType", "Assemble" );
										SaveStateValue( "TransactionNumber", assembleTransaction.TransactionNumber );
										SaveStateValue( "Quantity", assembleTransaction.Quantity.ToString() );
										
										result					+= SetViewPage(PagePath + "/PostAddTransaction.aspx");
									}								
								}
								else
								{
									// The rollback outcome is added before the codes are tested,
									// as in the direct shipment save.
									result						+= assembleTransaction.RollBackTransaction( "SaveAssemble" );

									if ( result.Code == 1078999 )
									{																						
										OpenMessageBox( result.Description );																						
									}
									
									if ( result.Code == 1254996 )
									{                                                                                                                                             
										string strMessage = "QuantitiesNotMatch";
										LoadLocalString( ref strMessage, strMessage );
										result = OpenMessageBox( strMessage );
									} 

									if ( result.Code == 1254994 )
									{
										string strMessage = "TrackedPartsRequired";
										LoadLocalString( ref strMessage, strMessage );
										result = OpenMessageBox( strMessage );
									} 

									if ( result.Code == 1254990 )
									{
										result = OpenMessageBox( result.Description );
									} 
									
									if ( result.Code == 1254995 )
									{
										result = OpenMessageBox( result.Description );
									} 
								}
							}
							catch ( Exception ex )
							{
								OpenErrorBox( ex );
								result				+= assembleTransaction.RollBackTransaction("SaveAssemble");
							}
						}
					}
				}
				else
				{
					string strMessage = "NoStockAreaAccess"; 
					LoadLocalString( ref strMessage, strMessage);
					this.OpenMessageBox( strMessage );
				}

            }
			return result;
		}
		public Result SaveAssembleTransaction()
		{
			// Delegates to SaveAssemble.
			return SaveAssemble();
		}
		
		        
		/// <summary>
		/// Checks that the entered part is stocked at the area and location and is a kit, then
		/// opens the assemble or disassemble kit parts page that matches the current page name.
		/// </summary>
		public Result OpenNextPage()
		{
			Result result = Result.Success;

			string stockArea					= this.GetControlValue("ebStockArea") as string;
			string locationName					= this.GetControlValue("ebLocationName") as string;
			string PartNumber					= this.GetControlValue("ebPartNumber") as string;
			double Qty							= Converter.CastToDouble(GetControlValue("ebQuantity"));
			string pageName						= GetStateValue("CurrPage") as string;
			string EmployeeNumber = GetControlValue<string>( "ebEmployee" );

			// Falls back to the current view page when CurrPage was never stored.
			if (pageName == null)
			{
				pageName = VContext.Page.ViewPage;
			}

			// The entered values are stored in state only when a part number was given.
			if (PartNumber != null && PartNumber.Length > 0)
			{
				SaveStateValue("PartNumber", PartNumber);
				SaveStateValue("StockArea", stockArea);
				SaveStateValue("StockLocation", locationName);
				SaveStateValue("CurrPage", pageName);
			}

			bool isValid = true;
			bool isStocked = false;

			IStockInformation oStockInfo		= NewComponent<IStockInformation>();

			oStockInfo.StockArea.StockArea		= stockArea;
			// The stock area is loaded by the name entered on the page.
			result								= oStockInfo.StockArea.LoadByID();

			if ( result.IsSuccess && !result.IsNoDataFound )
			{
				// A location is required only when the area demands it; a null, empty or
				// whitespace-only name fails.
				if( oStockInfo.StockArea.LocationsRequired )
				{
					if( locationName == null || locationName.Trim().Length == 0)
					{
						SetValidationMessage( "ebLocationName", LoadLocalString("LocationRequired") );
						isValid							= false;	
					}
				}

				if ( isValid ) // Fixed location required
				{
					// When a location is not required, the lookup still runs with the name as
					// entered, including null.
					oStockInfo.StockLocation.LocationName = locationName;
					oStockInfo.StockLocation.StockArea	= oStockInfo.StockArea;
					result = oStockInfo.StockLocation.LoadByID();
										
					if ( result.IsSuccess && !result.IsNoDataFound )
					{
						oStockInfo.Part.PartNumber		= PartNumber;
						result = oStockInfo.Part.LoadByID();

						if ( result.IsSuccess && !result.IsNoDataFound )
						{
							result = oStockInfo.LoadByID();

							if ( result.IsSuccess && !result.IsNoDataFound )
							{
								isStocked = true;
							}
						}
					}
				}
			}

			// Not finding the stock record reports NoAreaPartLoc, unless the location check
			// already failed.
			if ( isValid && !isStocked )
			{
				isValid		= false;
				SetValidationMessage( "ebPartNumber", LoadLocalString("NoAreaPartLoc") );
			}

			if ( isValid )
			{

				// A part with no kit parts gets the NotaKit message instead.
				if ( oStockInfo.Part.KitParts.Count > 0 )
				{
					// The page name must match exactly; any other page leaves result as the last
					// load outcome and stays on the current view.
					if ( pageName == "AssembleTransactionSetup.aspx" )
					{
						IAssembleTransaction assembleTransaction	= CompList.GetById<IAssembleTransaction>(m_ASS_TRANSACTION);
						assembleTransaction.StockInformation		= oStockInfo;       
						assembleTransaction.StockArea				= oStockInfo.StockArea;

                        if ( ValidatePageControls() )
						{
							// The quantity is kept for the kit parts page, and the switch happens
							// only when page controls validate.
							SaveStateValue( "AssembleQty", Qty );
							result	= SetViewPage( PagePath + "/AssembleKitParts.aspx" );
						}
					}
					else if ( pageName == "DisassembleTransactionSetup.aspx" )
					{
						IDisassembleTransaction disassembleTransaction	= CompList.GetById<IDisassembleTransaction>(m_DIS_TRANSACTION);
						disassembleTransaction.StockInformation			= oStockInfo;       
						disassembleTransaction.StockArea				= oStockInfo.StockArea;

                        if ( ValidatePageControls() )
						{
							SaveStateValue( "DisassembleQty", Qty );
							result	= SetViewPage( PagePath + "/DisassembleKitParts.aspx" );
						}
					}
				}
				else
				{
					result	= OpenMessageBox( LoadLocalString("NotaKit") );
				}
			}
			return result;
		}
	
		#endregion

	}
}
