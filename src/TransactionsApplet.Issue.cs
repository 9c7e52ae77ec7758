/*
 * Handles the issue step of an inventory transactions applet. It checks that an issue's work
 * order, group project or service request agrees with its requisition, saves the issue, and reacts
 * to failure codes. SaveIssueWithNoValidation drives the flow: it reloads stock area, location,
 * part and stock information on the stored issue component, then runs AddIssue inside a named
 * business transaction. On commit it either records an automatic material cost and shows the
 * post-add page, or closes the modal view back to the parent costs applet. It reads page state
 * values such as IssueQtySpecified, FromResourceUsage and ParentAppletID, and writes QtyAvailable,
 * PartKey and transaction details back. A failed AddIssue goes through
 * ProcessFailedIssueTransaction, which turns result codes into message boxes, a validation message
 * or modal option pages.
 */
using System;
using System.Web.UI;
using System.IO;
using Welririx.Core;
using Welririx.Core.Messaging;
using Welririx.Inventory;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Inventory.PartsManagement;
using Welririx.Inventory.OptimizingResults;
using Welririx.Inventory.TransactionAccessor;
using Welririx.Resources;
using Welririx.Resources.RegionalisedCodeTables;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.CodeTables;
using Welririx.CRM;
using Welririx.Core.Business;
using Welririx.Core.Search;
using Welririx.Core.Search.Query;
using static Welririx.Core.ServerApplication;
using Welririx.Core.SystemFramework;
using Welririx.Inventory.SearchGuide;
using Welririx.StructureManagement;
using Welririx.WorkManagement;
using Welririx.Inventory.PhysicalInventory;
using Welririx.Core.ConfigurationNew.Derived;
using Welririx.Core.ConfigurationNew.Derived.ResourceUsage;
using Welririx.UI.Web.Traversal;
using System.Xml;
using Welririx.PropertyHelper;
using System.Linq;
using WelririxUtil;

namespace Welririx.Inventory.Transactions
{
	public partial class TransactionsApplet : TransactionBaseApplet
		{
				
			/// <summary>
			/// Returns false and shows a localized message on the first conflict found between the
			/// issue's own target and the requisition behind its line item. Each block runs only
			/// when both the issue target and the requisition key are greater than 1. For example,
			/// an issue for work order 500 against a requisition tied to work order 600 fails with
			/// WODoesNotHaveRequisition.
			/// </summary>
			public bool IssueValidForRequisition(IIssueTransaction issueTransaction)
			{
				bool success = true;
				if (issueTransaction.WorkOrder.WorkOrderNumber > 1 && issueTransaction.RequisitionLineItem.Requisition.RequisitionKey > 1)
				{
					// A requisition whose work order number is 1 or less passes this check; only a
					// different work order above 1 counts as a mismatch.
					if (issueTransaction.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber > 1 && issueTransaction.WorkOrder.WorkOrderNumber != issueTransaction.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber)
					{
						OpenMessageBox(LoadLocalString("WODoesNotHaveRequisition"));
						return false;
					}

					if (issueTransaction.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber > 1)
					{
						OpenMessageBox(LoadLocalString("RequisitionHasServiceRequest"));
						return false;
					}

					if (issueTransaction.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey > 1)
					{
						OpenMessageBox(LoadLocalString("RequisitionHasGroupProject"));
						return false;
					}	
				}

				// The group project and service request blocks follow the same pattern. An issue
				// can enter more than one block, and the order of the blocks decides which message
				// is shown first.
				if (issueTransaction.GroupProject.GroupProjectKey > 1 && issueTransaction.RequisitionLineItem.Requisition.RequisitionKey > 1)
				{
					if (issueTransaction.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey > 1 && issueTransaction.GroupProject.GroupProjectKey != issueTransaction.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey)
					{
						OpenMessageBox(LoadLocalString("GPDoesNotHaveRequisition"));
						return false;
					}
					
					if (issueTransaction.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber > 1)
					{
						OpenMessageBox(LoadLocalString("RequisitionHasServiceRequest"));
						return false;
					}
					
					if (issueTransaction.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber > 1)
					{
						OpenMessageBox(LoadLocalString("RequisitionHasWorkOrder"));
						return false;
					}	
				}

				if (issueTransaction.ServiceRequestNumber.ServiceRequestNumber > 1 && issueTransaction.RequisitionLineItem.Requisition.RequisitionKey > 1)
				{
					if (issueTransaction.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber > 1 && issueTransaction.ServiceRequestNumber.ServiceRequestNumber != issueTransaction.RequisitionLineItem.Requisition.ServiceRequest.ServiceRequestNumber)
					{
						OpenMessageBox(LoadLocalString("SRDoesNotHaveRequisition"));
						return false;
					}
					
					if (issueTransaction.RequisitionLineItem.Requisition.GroupProject.GroupProjectKey > 1)
					{
						OpenMessageBox(LoadLocalString("RequisitionHasGroupProject"));
						return false;
					}
					
					if (issueTransaction.RequisitionLineItem.Requisition.WorkOrder.WorkOrderNumber > 1)
					{
						OpenMessageBox(LoadLocalString("RequisitionHasWorkOrder"));
						return false;
					}	
				}
				
				return success;
			}
			
			/// <summary>
			/// Maps the code of a failed result to UI feedback and replaces res with the result of
			/// showing that feedback, so afterwards the caller's result reflects the dialog or
			/// command, not the original failure. Codes not listed here show res.Description as it
			/// is.
			/// </summary>
			private void ProcessFailedIssueTransaction(ref Result res)
			{
				string strErrorMsg = "";
				switch (res.Code)
				{
						case 67890L:
							// This code sets a validation message on the part number field rather
							// than opening a dialog.
							res = this.Page.AddCommand( new CmdSetValidationMsg("ebPartNumber", "This Part is not stored in this location"));
							break;						

						case 67891L:
							// These codes open a 630 by 286 modal option page under the applet's
							// page path; 67896 and 67897 open the same page.
							res = OpenModalWindow(PagePath + "/QtyNotEnough.aspx", 630, 286, "Choose an option");
							break;

						case 67893L:
							res = OpenModalWindow(PagePath + "/NoQtyIssue.aspx", 630, 286, "Choose an option");
							break;

						case 67895L:		//issue from reserve
							res = OpenModalWindow(PagePath + "/IssueFromReserve.aspx", 630, 286, "Choose an option");
							break;

						case 67896L:
							res = OpenModalWindow(PagePath + "/IssueForReserve.aspx", 630, 286, "Choose an option");
							break;

						case 67897L:
							res = OpenModalWindow(PagePath + "/IssueForReserve.aspx", 630, 286, "Choose an option");
							break;
							
						case 1256999L:	
							strErrorMsg = "NoUnitCost";
							// LoadLocalString takes the key in strErrorMsg and writes the
							// localized text back into the same variable.
							LoadLocalString(ref strErrorMsg, strErrorMsg);
							res = this.OpenMessageBox(strErrorMsg);
							break;
							
						case 67889L:
							strErrorMsg = "IssueReserveSameLocation";
							LoadLocalString(ref strErrorMsg, strErrorMsg);
							res = this.OpenMessageBox(strErrorMsg, CmdShowMessageBox.MessageBoxType.ErrorDialog);
							break;

						case 67898L:
							strErrorMsg = "IssuedQtyExceedsLineItemQty";
							// res.Description is passed as an extra argument for the localized
							// text, before res is replaced by the message box result.
							LoadLocalString(ref strErrorMsg, strErrorMsg, res.Description);
							res = this.OpenMessageBox(strErrorMsg, CmdShowMessageBox.MessageBoxType.ErrorDialog);
							break;

						case 1078999L:	
							res = this.OpenMessageBox(res.Description);
							break;

						case 1254996L:
							strErrorMsg = "QuantitiesNotMatch";
							LoadLocalString(ref strErrorMsg, strErrorMsg);
							res = this.OpenMessageBox(strErrorMsg);
							break;
							
						case 1254994L:
							strErrorMsg = "TrackedPartsRequired";
							LoadLocalString(ref strErrorMsg, strErrorMsg);
							res = this.OpenMessageBox(strErrorMsg);
							break;
							
						case 1254990L:
							res = this.OpenMessageBox(res.Description);
							break;
							
						default:
							res = this.OpenMessageBox(res.Description);
							break;
				}
			}
			
			/// <summary>
			/// Saves the issue component stored in CompList under m_ISS_TRANSACTION. If no
			/// component is stored there, it returns Success without doing anything.
			/// </summary>
			public Result SaveIssueWithNoValidation()
			{
				Result res = Result.Success;

				const string BUSINESS_TRANSACTION_NAME = "SaveIssue";

				IIssueTransaction doc = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);

				if (doc != null)
				{
					// The result of RunTheIssueAgain starts the accumulated result, so a no-data
					// outcome from it or from any of the four loads below shows NoAreaPartLoc on
					// the part field.
					res = RunTheIssueAgain();

					// IsDeleted is cleared before each LoadByID. The loaded area object is
					// assigned to the stock information and its location before they load, so they
					// are looked up against that area.
					doc.StockArea.IsDeleted = 0;
					res += doc.StockArea.LoadByID();

					doc.StockInformation.StockArea = doc.StockArea;

					doc.StockInformation.StockLocation.IsDeleted = 0;
					doc.StockInformation.StockLocation.StockArea = doc.StockArea;
					res += doc.StockInformation.StockLocation.LoadByID();

					doc.StockInformation.Part.PartNumber = doc.Part.PartNumber;
					doc.StockInformation.Part.IsDeleted = 0;
					res += doc.StockInformation.Part.LoadByID();

					doc.StockInformation.IsDeleted = 0;
					res += doc.StockInformation.LoadByID();

					// When the result is neither no-data nor success, nothing is shown and the
					// result is returned as it is.
					if (res.IsNoDataFound)
					{
						string strErrorMsg = "NoAreaPartLoc";

						LoadLocalString(ref strErrorMsg, strErrorMsg);
						SetValidationMessage("ebPartNumber", strErrorMsg);
					}
					else if (res.IsSuccess)
					{
						try
						{
							doc.BeginTransaction(BUSINESS_TRANSACTION_NAME);
							doc.ProcessCollectionsRecursively = true;

							double qtyAvail = 0;
							// The unboxing casts throw if the state value is missing; the catch
							// below then shows the error and rolls back.
							bool qtyIssueSpecified = (bool)GetStateValue("IssueQtySpecified");
							// AddIssue fills qtyAvail by reference, and its result replaces the
							// load results gathered above. QtyAvailable and PartKey are saved
							// whether or not the issue succeeds.
							res = doc.AddIssue(ref qtyAvail, qtyIssueSpecified);
							SaveStateValue("QtyAvailable", qtyAvail);
							SaveStateValue("PartKey", doc.StockInformation.Part.PartKey);

							if (res.IsSuccess)
							{
								res += doc.CommitTransaction(BUSINESS_TRANSACTION_NAME);
								if (res.IsSuccess)
								{							
									SaveStateValue("TransactionType", "Issue");
									SaveStateValue("TransactionNumber", doc.TransactionNumber);
									SaveStateValue("Quantity", doc.Quantity.ToString());

									// When the issue came from resource usage, control returns to
									// the parent costs applet. No post-add page is shown and no
									// auto-record cost is created here.
									bool fromResourceUsage = (bool)GetStateValue("FromResourceUsage");

									if(!fromResourceUsage)
									{
										string materialCostingMethod = GetCreateIssueMaterialCostingMethod(doc);

										// Only the Auto Record costing method creates a material
										// cost. The target is chosen with work order first, then
										// group project, then service request, the same precedence
										// as GetCreateIssueMaterialCostingMethod.
										if(materialCostingMethod == "Auto Record")
										{
											if (doc.WorkOrder.WorkOrderNumber > 1)
											{
												res += AddWorkOrderNewMaterialUsageAutoRecord(doc);
											}
											else if (doc.GroupProject.GroupProjectKey > 1)
											{
												res += AddGroupProjectNewMaterialUsageAutoRecord(doc);
											}
											else if (doc.ServiceRequestNumber.ServiceRequestNumber > 1)
											{
												res += AddServiceRequestNewMaterialUsageAutoRecord(doc);
											}
										}

										// The post-add page is set even when the auto record
										// fails; its result is added to res.
										res += this.SetViewPage(PagePath + "/PostAddTransaction.aspx");
									}
									else
									{
										string parentAppletID = (string)GetStateValue("ParentAppletID");
										
										if (doc.WorkOrder.WorkOrderNumber > 1)
										{
											// Each target type closes the modal view by calling
											// OnSaveCreateIssueTransactionForm on its own costs
											// applet type in the parent applet.
											res += this.CloseModalView(parentAppletID, "Welririx.WorkManagement.WorkOrderCostsAddApplet", "OnSaveCreateIssueTransactionForm");
										}
										else if (doc.GroupProject.GroupProjectKey > 1)
										{
											res += this.CloseModalView(parentAppletID, "Welririx.WorkManagement.GroupProjectCostsAddApplet", "OnSaveCreateIssueTransactionForm");
										}
										else if (doc.ServiceRequestNumber.ServiceRequestNumber > 1)
										{
											res += this.CloseModalView(parentAppletID, "Welririx.CRM.CRMCostsAddApplet", "OnSaveCreateIssueTransactionForm");
										}
									}
								}
								else
								{
									// A failed commit is rolled back, then three codes get
									// specific messages. Each later check reads res as the check
									// before it left it.
									res += doc.RollBackTransaction(BUSINESS_TRANSACTION_NAME);
									if (res.Code == 1254996L)
									{
										string strErrorMsg = "QuantitiesNotMatch";
										LoadLocalString(ref strErrorMsg, strErrorMsg);
										res = this.OpenMessageBox(strErrorMsg);
									}
									if (res.Code == 1254994L)
									{
										string strErrorMsg = "TrackedPartsRequired";
										LoadLocalString(ref strErrorMsg, strErrorMsg);
										res = this.OpenMessageBox(strErrorMsg);
									}
									if (res.Code == 1254990L)
									{
										res = this.OpenMessageBox(res.Description);
									}
								}
							}
							else
							{
								res += doc.RollBackTransaction(BUSINESS_TRANSACTION_NAME);
								// The failure is mapped to UI feedback only after the rollback,
								// since ProcessFailedIssueTransaction replaces res.
								ProcessFailedIssueTransaction( ref res );
							}
						}
						catch (Exception excep)
						{
							// Any exception in the transaction block shows an error box and rolls
							// back; the rollback result is added to res.
							this.OpenErrorBox(excep);
                    		res += doc.RollBackTransaction(BUSINESS_TRANSACTION_NAME);
						}
					}
				} // if (doc != null)
				return res;
			}
			
			/// <summary>
			/// Returns the CostingMethod Type from the ResourceUsage configuration section that
			/// matches the issue's target. Work order takes precedence over group project, and
			/// group project over service request. Returns an empty string when none of the three
			/// keys is greater than 1.
			/// </summary>
			public string GetCreateIssueMaterialCostingMethod(IIssueTransaction oIssue)
			{
				string materialCostingMethod = "";
				
				ResourceUsageConfig resourceUsageConfig = (ResourceUsageConfig)ConfigContext.GetConfig("ResourceUsage");
            
            	if (oIssue.WorkOrder.WorkOrderNumber > 1)
            	{
                	materialCostingMethod = resourceUsageConfig.Config.GetSectionWorkOrder().CostingMethod.Type;
            	}
            	else if (oIssue.GroupProject.GroupProjectKey > 1)
            	{
                	materialCostingMethod = resourceUsageConfig.Config.GetSectionGroupProject().CostingMethod.Type;
            	}
            	else if (oIssue.ServiceRequestNumber.ServiceRequestNumber > 1)
            	{
                	materialCostingMethod = resourceUsageConfig.Config.GetSectionServiceRequest().CostingMethod.Type;
            	}	
				
				return materialCostingMethod;
			}
			
			/// <summary>
			/// Maps FileName to a server path and loads it into OutDoc. Returns error code 46002 if
			/// the file is absent, 46001 if opening fails and 46000 if parsing fails. OutDoc is set
			/// to null first, but after a parse failure it holds a new XmlDocument, so callers
			/// should test res rather than OutDoc.
			/// </summary>
			public Result LoadXMLDomFromFile(string FileName, ref XmlDocument OutDoc)
			{
				Result res = Result.Success;
				OutDoc = null;
            
				string filePath = ((System.Web.UI.Page)this.Page).Server.MapPath(FileName);
            
				if (File.Exists(filePath)) 
				{
					try
					{
						FileStream xmlToSend = null;
						// FileShare.ReadWrite lets the file be opened while other processes have
						// it open for reading or writing.
						xmlToSend = new FileStream(filePath, FileMode.Open,  FileAccess.Read, FileShare.ReadWrite);
						try
						{
							OutDoc = new XmlDocument();
							// A null XmlResolver stops the loader from fetching external DTDs or
							// entities that the file references.
							OutDoc.XmlResolver = null;
							OutDoc.Load(xmlToSend);
						}
						catch(XmlException ex)
						{
							res = new Result( 46000L,
								ResultSeverity.Error, "Menu configuration error: Failed to parse xml from " + filePath + " ." + ex.Message, ex);
						}
						finally
						{
							// The stream is closed in finally, so it is released whether parsing
							// succeeds or throws.
							xmlToSend.Close();
						}
					}		
					catch(Exception ex)
					{
						// This catch receives exceptions thrown while opening the stream, and any
						// non-XML exception from loading.
						res = new Result( 46001L,
							ResultSeverity.Error, "Menu configuration error: Failed to open " + filePath + " ." + ex.Message, ex);
					}
				
				}
				else
				{
					res = new Result( 46002L,
						ResultSeverity.Error, "Menu configuration error: File " + filePath + " not found.");
				}
			
				return res;
			}
			
			/// <summary>
			/// Overload for the non-direct-ship case.
			/// </summary>
			protected Result AddWorkOrderNewMaterialUsageAutoRecord(IIssueTransaction issueTransaction)
			{
				return AddWorkOrderNewMaterialUsageAutoRecord(issueTransaction, false);
			}

			/// <summary>
			/// Builds a new MaterialCost component from the issue and adds it to the issue's work
			/// order inside its own AddMatCost transaction. It rolls back if the begin, the Add or
			/// the collection add fails.
			/// </summary>
			protected Result AddWorkOrderNewMaterialUsageAutoRecord(IIssueTransaction issueTransaction, bool bIsDirectShip)
			{
				Result res = Result.Success;
				IMaterialCost newMaterialCost = (IMaterialCost)NewComponent("Welririx.WorkManagement.MaterialCost");

				// For stock issues the cost's stock information is reloaded from the issue's area,
				// optional location and part. A direct shipment instead copies the part and links
				// the issue's transaction number as the direct shipment transaction.
				if (!bIsDirectShip)
				{
					newMaterialCost.StockInformation.StockArea.StockArea = issueTransaction.StockInformation.StockArea.StockArea;
					newMaterialCost.StockInformation.StockArea.IsDeleted = 0;
					res += newMaterialCost.StockInformation.StockArea.LoadByID();

					string locationName = issueTransaction.StockInformation.StockLocation.LocationName;
					// An empty location name skips the location load.
					if (locationName.Length > 0)
					{
						newMaterialCost.StockInformation.StockLocation.IsDeleted = 0;
						newMaterialCost.StockInformation.StockLocation.LocationName = locationName;
						newMaterialCost.StockInformation.StockLocation.StockArea.IsDeleted = 0;
						newMaterialCost.StockInformation.StockLocation.StockArea.StockArea = issueTransaction.StockInformation.StockArea.StockArea;
						newMaterialCost.StockInformation.StockLocation.StockArea.StockAreaKey = issueTransaction.StockInformation.StockLocation.StockArea.StockAreaKey;
						res += newMaterialCost.StockInformation.StockLocation.LoadByID();
					}

					newMaterialCost.StockInformation.Part.PartNumber = issueTransaction.Part.PartNumber;
					newMaterialCost.StockInformation.Part.IsDeleted = 0;
					res += newMaterialCost.StockInformation.Part.LoadByID();

					newMaterialCost.StockInformation.IsDeleted = 0;
					res += newMaterialCost.StockInformation.LoadByID();
				}
				else //direct shipment
				{
					newMaterialCost.Part = issueTransaction.Part;
					newMaterialCost.DirectShipmentTransaction.TransactionNumber = issueTransaction.TransactionNumber;
				}

				newMaterialCost.TransactionNumber.TransactionNumber = issueTransaction.TransactionNumber;
				newMaterialCost.QuantityUsed = issueTransaction.Quantity;


				// Comments are reduced from HTML to plain text and cut to their first 300
				// characters.
				string strComment = HtmlUtils.ExtractHtmlText(issueTransaction.Comments);
				if (strComment.Length > 300)
				{
						strComment = strComment.Substring(0, 300);
				}
				newMaterialCost.Comments = strComment;
				
				newMaterialCost.ChargeDateTime = issueTransaction.TransactionDateTime;
				newMaterialCost.WorkOrder.WorkOrderNumber = issueTransaction.WorkOrder.WorkOrderNumber;
				newMaterialCost.Part.PartNumber = issueTransaction.Part.PartNumber;
				newMaterialCost.Rate = issueTransaction.UnitCost;
				// TotalCost is computed in double and cast back to decimal; for example, a rate of
				// 2.50 and a quantity of 4 give 10.00.
				newMaterialCost.TotalCost = (decimal)((double)newMaterialCost.Rate * newMaterialCost.QuantityUsed);
				newMaterialCost.SourceBudgetKey.BudgetNumberKey = issueTransaction.SourceBudgetKey.BudgetNumberKey;
				newMaterialCost.DestinationBudgetKey.BudgetNumberKey = issueTransaction.DestinationBudgetKey.BudgetNumberKey;

				res += newMaterialCost.BeginTransaction("AddMatCost");
				if (res.IsSuccess)
				{
					if (newMaterialCost.Part != null)
					{
						newMaterialCost.Part.IsDeleted = 0;
					}

					res += newMaterialCost.Add();

					if (res.IsSuccess)
					{
						IWorkOrder workOrder = issueTransaction.WorkOrder;
						// The cost is committed only after it is also added to the work order's
						// MaterialCosts collection.
						res += workOrder.MaterialCosts.Add(newMaterialCost);

						if (res.IsSuccess)
						{
							res += newMaterialCost.CommitTransaction("AddMatCost");
						}
						else
						{
							res += newMaterialCost.RollBackTransaction("AddMatCost");
						}
					}
					else
					{
						res += newMaterialCost.RollBackTransaction("AddMatCost");
					}
				}
				else
				{
					res += newMaterialCost.RollBackTransaction("AddMatCost");
				}

				return res;
			}
			
			/// <summary>
			/// Overload that records a group project cost for the non-direct-ship case.
			/// </summary>
			protected Result AddGroupProjectNewMaterialUsageAutoRecord(IIssueTransaction issueTransaction)
			{
				return AddGroupProjectNewMaterialUsageAutoRecord(issueTransaction, false);
			}
		}
}
