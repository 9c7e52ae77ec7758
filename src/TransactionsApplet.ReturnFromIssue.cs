/*
 * Handles the return-from-issue screen: choosing a reserve transaction fills the stock and
 * work-source fields, and saving checks the return, posts it inside a named database transaction
 * and updates material costing. A grid selection goes through OnReserveTransactionSelected into
 * OnSelectReserveTrans, which loads the reservation again to find its work order, group project or
 * service request. SaveReturnFromIssue works on the return component kept in CompList under
 * m_RFI_TRANSACTION and loads its area, location, part and stock record. It then uses
 * GetReturnIssueMaterialCostingMethod and GetPartsQuantity to decide whether the quantity may be
 * returned. State values such as FromResourceUsage and TransactionType decide which branch runs
 * and where the view goes afterwards.
 */
namespace Welririx.Inventory.Transactions {
	using System;
	using Welririx.Core;
	using Welririx.Core.ConfigurationNew.Derived.DocumentManagement;
	using Welririx.Core.ConfigurationNew.Derived.ResourceUsage;
	using Welririx.Core.ConfigurationNew.Derived.TransactionManagement;
	using Welririx.Core.FormParameters;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.CRM;
	using Welririx.WorkManagement;




	public partial class TransactionsApplet  {








		/// <summary>
		/// Executed after a reserve transaction has been selected in the grid.
		/// Fills the form with the stock details of the selected reservation.
		/// </summary>
		/// <param name="obj">The grid state holding the selected reserve transaction.</param>
		public Result OnReserveTransactionSelected(params object[] obj) {
			// The result starts as Success, so a null, empty or non-GridState argument returns
			// success without changing the form.
			Result result = Result.Success;
			if(obj != null && obj.Length >0 && obj[0] is GridState) {
				GridState gState = (GridState)obj[0];

				if(gState != null && gState.SelectedRows.Count > 0) {
					IPartReserveTransaction oResTran = (IPartReserveTransaction)ServerApplication.NewComponent("Welririx.Inventory.PartReserveTransaction", CurrentUser);
					if(oResTran != null) {
						try {
							// Each selected row overwrites TransactionNumber, so when several rows
							// are selected only the last one is loaded.
							foreach(GridState.GridRow r in gState.SelectedRows) {
								// A null cell value or a non-numeric one throws here, and the
								// catch below shows it with OpenErrorBox instead of letting it
								// escape.
								oResTran.TransactionNumber = int.Parse(r.Cells["PartReserveTransaction.TransactionNumber"].Value.ToString());
							}

							result = oResTran.LoadByKey();
							if(result.IsSuccess) {
								IStockInformation oInformation = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", CurrentUser);
								if(oInformation != null) {
									// The reservation carries only the stock information key, so a
									// separate StockInformation component is loaded to reach the
									// area, part and location names.
									oInformation.StockInformationKey = oResTran.StockInformation.StockInformationKey;

									result = oInformation.LoadByKey();
									if(result.IsSuccess) {
										string StockArea = oInformation.StockArea.StockArea;
										string PartNumber = oInformation.Part.PartNumber;
										string PartDesc = oInformation.Part.Description;
										string LocationName = oInformation.StockLocation.LocationName;

										SetControlValue("ebResTransNumber", oResTran.TransactionNumber.ToString());
										SetControlValue("ebStockArea", StockArea);
										SetControlValue("ebPartNumber", PartNumber);
										SetControlValue("ebPartDescription", PartDesc);
										SetControlValue("ebLocationName", LocationName);

										//When this applet is called from Issue applet,
										//set the Location Name of the Issue Transaction.
										string sTransType = GetStateValue("TransactionType").ToString();
										// Any transaction type other than "ISS" falls to the
										// default case and leaves other components untouched.
										switch(sTransType) {
											case "ISS":
												IIssueTransaction oIssTran = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
												oIssTran.StockInformation.StockLocation.LocationName = LocationName;
												break;
											default:
												break;
										}
									}
								}
							}

							// OnSelectReserveTrans reads ebResTransNumber back from the form, so
							// it must run after the SetControlValue calls above; its result is
							// added to the current one.
							if(result.IsSuccess) {
								result += OnSelectReserveTrans();
							}

						} catch(Exception oErr) {

							OpenErrorBox(oErr);
						}
					}
				}
			}

			// PerformToWindow is cleared on every path, including failed loads and the caught
			// exception.
			PerformToWindow = false;
			return result;
		}

		/// <summary>
		/// Fills the work order, group project or service request number
		/// of the selected reserve transaction.
		/// </summary>
		public Result OnSelectReserveTrans() {
			Result result = Result.Success;
			// The number comes from the form control rather than a parameter; values of 1 or less
			// skip the lookup, so 1 is ignored and 2 is loaded.
			int reservationTransactionNumber=Converter.CastToInt(GetControlValueContaining("ebResTransNumber"));

			if (reservationTransactionNumber>1) {
				IPartReserveTransaction reservation=(IPartReserveTransaction)NewComponent("Welririx.Inventory.PartReserveTransaction");
				if (reservation!=null) {
					reservation.TransactionNumber=reservationTransactionNumber;
					result=reservation.LoadByKey();
					// Fields are filled only when the load succeeded and found a row.
					if (result.IsSuccess && !result.IsNoDataFound) {
						// Only one field is filled, with the work order first, then the group
						// project, then the service request; a key of 1 or less counts as absent.
						// For example, with WO 0 and GP 5, ebGroupProjectNumber gets "5".
						if (reservation.WorkOrder.WorkOrderNumber>1) {
							SetControlValueContaining("ebWorkOrderNumber",reservation.WorkOrder.WorkOrderNumber.ToString());
						} else if (reservation.GroupProject.GroupProjectKey>1) {
							SetControlValueContaining("ebGroupProjectNumber",reservation.GroupProject.GroupProjectKey.ToString());
						} else if (reservation.ServiceRequestNumber.ServiceRequestNumber>1) {
							SetControlValueContaining("ebServiceNumber",reservation.ServiceRequestNumber.ServiceRequestNumber.ToString());
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Closes the current view and returns CloseView's result added to success.
		/// </summary>
		public Result CloseIssueTransaction() {
			Result result = Result.Success;
			result += CloseView();
			return result;
		}
		
		public Result SaveReturnFromIssue() {
			Result result = Result.Success;
			IReturnFromIssueTransaction oTrans = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
			if(oTrans != null) { 
				//Load the StockInformation object.
				oTrans.StockArea.IsDeleted = 0;
				result = oTrans.StockArea.LoadByID();
				oTrans.StockInformation.StockArea = oTrans.StockArea;
				oTrans.StockInformation.StockLocation.IsDeleted = 0;
				oTrans.StockInformation.StockLocation.StockArea = oTrans.StockArea;
				result += oTrans.StockInformation.StockLocation.LoadByID();
				
				oTrans.Part.IsDeleted = 0;
				oTrans.StockInformation.Part.IsDeleted = 0;
				// The stock record's part is given the part number of the transaction's part
				// before it is loaded.
				oTrans.StockInformation.Part.PartNumber = oTrans.Part.PartNumber;
				result += oTrans.StockInformation.Part.LoadByID();
				
				oTrans.StockInformation.IsDeleted = 0;
				// Only the combined result of the four loads is tested; when it reports no data,
				// NoAreaPartLoc is shown on ebPartNumber and nothing is saved.
				result += oTrans.StockInformation.LoadByID();
				if(result.IsNoDataFound) { 
					string sMessageID = "NoAreaPartLoc";
					LoadLocalString(ref sMessageID, sMessageID); 
					SetValidationMessage("ebPartNumber",sMessageID);	
				} else {
				//If user has access as per permission for stock area.
					if(HaveStockAreaAccRight(oTrans.StockArea.StockAreaKey)) {
						// Page controls and then child applets must pass; the save goes on only
						// when the combined result is a success with Information severity.
						if(ValidatePageControls()) {	
							result += ValidateChildApplets();
							if(result.IsSuccess && result.Severity == ResultSeverity.Information) { 
								bool bValidUI = true;
								// The return is recorded in the stock record's issue unit of
								// measure.
								oTrans.UnitOfIssue.Code = oTrans.StockInformation.IssueUnitOfMeasure.Code;
								if(oTrans.StockArea.LocationsRequired) { 
									//Validate that the location name was entered, if it is required.
									string sLocation = oTrans.StockInformation.StockLocation.LocationName;
									if(sLocation == null || sLocation.Trim().Length == 0) {
										string locationRequiredMessageID = "LocationRequired";
										LoadLocalString(ref locationRequiredMessageID, locationRequiredMessageID);
										SetValidationMessage("ebLocationName",locationRequiredMessageID);
										bValidUI = false;
									}
								}      
								// The issue named by FromTransactionNumber is loaded so its stock
								// key can be compared; returning against an issue from a different
								// stock record opens MismatchedStockInformation and blocks the
								// save.
								result += oTrans.FromTransactionNumber.Load();
								if(oTrans.FromTransactionNumber.StockInformation.StockInformationKey != oTrans.StockInformation.StockInformationKey) { 
									string sMessageID = "MismatchedStockInformation"; 
									result += LoadLocalString(ref sMessageID, sMessageID); 
									result += OpenMessageBox(sMessageID); 
									bValidUI = false; 
								}  
									
								// Both checks run before this test, so one attempt can show the
								// location message and the mismatch box together.
								if(bValidUI) {							
									try {
										// The "ReturnIssue" transaction opened here is committed
										// or rolled back under the same name on every later exit,
										// including the early return below.
										result = oTrans.BeginTransaction("ReturnIssue");
										oTrans.ProcessCollectionsRecursively = true;
										
										if(result.IsSuccess) {
											// The costing method is an empty string when the
											// original issue has no work order, group project or
											// service request above 1.
											string strCostingMethod = GetReturnIssueMaterialCostingMethod(oTrans);
											bool bFromResUsage = Converter.CastToBool(GetStateValue("FromResourceUsage"));
											// The uncosted-quantity check applies only when the
											// form was not opened from resource usage.
											if(bFromResUsage==false) {
												//For Work Order/Group Project/Service Request, if costing method is set to "Check Issues", OnSave costing 
												//will be prevented if the Quantity to be returned exceeds the quantity uncosted.
												if(strCostingMethod == "Check Issues") {
													// Example: 10 issued and 7 costed give 3 uncosted;
													// returning 4 sets a message on ebQuantity, rolls
													// back and returns at once.
													double numPartsIssued=0, numPartsCosted=0;
													result += GetPartsQuantity("RFI",out numPartsIssued, out numPartsCosted);
													double QtyUncosted = numPartsIssued - numPartsCosted;
													if(oTrans.Quantity > QtyUncosted) {
														string msg = "The quantity to be returned {" + oTrans.Quantity + "} " +
															"must not exceed the quantity uncosted {" + QtyUncosted + "}.";
														result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetValidationMsg("ebQuantity", msg));
														result += oTrans.RollBackTransaction("ReturnIssue");																
														return result;
													}
												}
											}
											
											double OriginalQty = 0;
											// AddReturnFromIssue fills OriginalQty by reference;
											// it and the issue unit are saved to state even when
											// the add fails.
											result += oTrans.AddReturnFromIssue(ref OriginalQty);
															
											SaveStateValue("OriginalQty", OriginalQty);
											SaveStateValue("PartsUOM", oTrans.StockInformation.IssueUnitOfMeasure.Code);

											if(result.IsSuccess) {
												// The posted transaction's type, number and quantity
												// are kept in state only after a successful add.
												SaveStateValue("TransactionType", @"Return From Issue");
												SaveStateValue("TransactionNumber", oTrans.TransactionNumber);
												SaveStateValue("Quantity", oTrans.Quantity.ToString());
												
												// Cost records are updated or deleted when coming
												// from resource usage or under "Auto Record"; any
												// other method commits at once and shows
												// PostAddTransaction.
												if((bool)GetStateValue("FromResourceUsage")==true
													|| strCostingMethod == "Auto Record") {
														bool bMatCostUpdated = true;
														// Commit happens only when the result is a success
														// and bMatCostUpdated is true; otherwise the return
														// is rolled back so it never stays without its cost
														// change.
														result += UpdateOrDeleteMaterialCostRecord(oTrans.FromTransactionNumber.TransactionNumber, 
															oTrans.Quantity, strCostingMethod, out bMatCostUpdated);
														if(result.IsSuccess && bMatCostUpdated) {
															result += oTrans.CommitTransaction("ReturnIssue");

															if((bool)GetStateValue("FromResourceUsage")==true) {
																// The parent applet ID is split on ':' and its first
																// part passed on, so "A:B" gives "A". All three
																// flags make the same call, and when none is set no
																// modal view is closed.
																string parentAppletID = (string)GetStateValue("ParentAppletID");
																string[] parentAppletIDParts = parentAppletID.Split(':');
																bool isFromWorkOrder = (bool)GetStateValue("IsFromWorkOrder");
																bool isFromGroupProject = (bool)GetStateValue("IsFromGroupProject");
																bool isFromServiceRequest = (bool)GetStateValue("IsFromServiceRequest");
																if(isFromWorkOrder) {
																	result += CloseModalView(parentAppletID, parentAppletIDParts[0],"OnSaveReturnFromIssueForm");
																} else if(isFromGroupProject) {
																	result += CloseModalView(parentAppletID, parentAppletIDParts[0],"OnSaveReturnFromIssueForm");
																} else if(isFromServiceRequest) {
																	result += CloseModalView(parentAppletID, parentAppletIDParts[0],"OnSaveReturnFromIssueForm");
																}
															} else {
																// In this branch FromResourceUsage is false, so
																// reaching here means the costing method matched
																// "Auto Record" above.
																if (strCostingMethod == "Auto Record") {
																	result += SetViewPage(PagePath + "/PostAddTransaction.aspx");
																}
															}
														} else {
															result += oTrans.RollBackTransaction("ReturnIssue");
														}
												} else {
													result += oTrans.CommitTransaction("ReturnIssue");
													result += SetViewPage(PagePath + "/PostAddTransaction.aspx");
												}
											} else { 
												// After rollback, the listed result codes each
												// replace the result with a UI action: 68000 opens
												// QtyMoreForRFI in a 630 by 286 window, 67890 sets a
												// message on ebPartNumber, 1254996 and 1254994 open
												// localised message boxes.
												result += oTrans.RollBackTransaction("ReturnIssue");
												if(result.Code == 68000) { 
													result = OpenModalWindow(PagePath + "/QtyMoreForRFI.aspx", 630, 286, "Choose an option");
												}
												if(result.Code == 67890) { 
													result = Page.AddCommand(new CmdSetValidationMsg("ebPartNumber", "This Part is not stored in this location"));
												}
												if(result.Code == 1254996) { 
													string msgquantitiesNotMatch = "QuantitiesNotMatch";
													LoadLocalString(ref msgquantitiesNotMatch, msgquantitiesNotMatch);
													result = OpenMessageBox(msgquantitiesNotMatch);
												}
												//To show message "Cannot return Non-Tracked Part to Tracked Part Bin Location."
												if(result.Code == 1254994) {
													string msgNonTrackPart = "TrackedPartsRequired";
													LoadLocalString(ref msgNonTrackPart, msgNonTrackPart);
													result = OpenMessageBox(msgNonTrackPart);
												}
											}
										}
									} catch(Exception except) { 
										OpenErrorBox(except);
										result += oTrans.RollBackTransaction("ReturnIssue");
									}				
								
								}
							}
						}
					}
					else {
						// Without stock area rights a message box opens and the result from the
						// loads is returned unchanged.
						string msgNoAccess = "NoStockAreaAccess";
							LoadLocalString(ref msgNoAccess, msgNoAccess);
						OpenMessageBox(msgNoAccess);
					}
			  	}
			} 
			return result;
		}
		
		/// <summary>
		/// Loads the issue the return came from and picks the costing type from the ResourceUsage
		/// config section for its work order, group project or service request, in that order. For
		/// example, WO 0, GP 0 and SR 12 use the service request section. It returns "" when the
		/// load fails or none applies.
		/// </summary>
		public string GetReturnIssueMaterialCostingMethod(IReturnFromIssueTransaction oReturnIssue) {
			Result result = Result.Success;			
			string strCostingMethod = "";
			ResourceUsageConfig Configuration = (ResourceUsageConfig)ServerApplication.ConfigContext.GetConfig("ResourceUsage");
			
			IIssueTransaction oIssue = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
			oIssue.TransactionNumber = oReturnIssue.FromTransactionNumber.TransactionNumber;
			result += oIssue.LoadByKey();

			if(result.IsSuccess) {
				if(oIssue.WorkOrder.WorkOrderNumber > 1) {
					strCostingMethod = Configuration.Config.GetSectionWorkOrder().CostingMethod.Type;			
				}
				else if(oIssue.GroupProject.GroupProjectKey > 1) {
					strCostingMethod = Configuration.Config.GetSectionGroupProject().CostingMethod.Type;
				}
				else if(oIssue.ServiceRequestNumber.ServiceRequestNumber > 1) {
					strCostingMethod = Configuration.Config.GetSectionServiceRequest().CostingMethod.Type;
				}
			}
			return strCostingMethod;
		}
		
		/// <summary>
		/// Same choice as the method above, but it takes an issue number directly; a null component
		/// or a failed load returns "".
		/// </summary>
		public string GetReturnVendorMaterialCostingMethod(int TransNumber) {
			Result result = Result.Success;			
			string strCostingMethod = "";
			ResourceUsageConfig Configuration = (ResourceUsageConfig)ServerApplication.ConfigContext.GetConfig("ResourceUsage");
			IIssueTransaction oIssue = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
			
			if(oIssue != null) {			
				oIssue.TransactionNumber = TransNumber;
				result = oIssue.LoadByKey();
					
				if(result.IsSuccess) {
					if(oIssue.WorkOrder.WorkOrderNumber > 1) {
						strCostingMethod = Configuration.Config.GetSectionWorkOrder().CostingMethod.Type;			
					}
					else if(oIssue.GroupProject.GroupProjectKey > 1) {
						strCostingMethod = Configuration.Config.GetSectionGroupProject().CostingMethod.Type;
					}
					else if(oIssue.ServiceRequestNumber.ServiceRequestNumber > 1) {
						strCostingMethod = Configuration.Config.GetSectionServiceRequest().CostingMethod.Type;
					}
				}
			}
			return strCostingMethod;
		}
		
		/// <summary>
		/// This method returns the parts issued and costed for the selected transaction object
		/// where selected transaction could be Issue transaction number (for Work Order, Group Project or Service Request)
		/// or return from Issue or Return To Vendor.
		/// </summary>
		/// <param name="TransType">"RFI" for return from issue, "RTV" for return to vendor.</param>
		/// <param name="numPartsIssued">The quantity of parts issued.</param>
		/// <param name="numPartsCosted">The quantity of parts costed.</param>
		public Result GetPartsQuantity(string TransType, out double numPartsIssued, out double numPartsCosted) {
			Result result = Result.Success;
			numPartsIssued = 0;
			numPartsCosted = 0;
			// TransNumber starts at 1, so a TransType other than "RFI" or "RTV" loads issue number
			// 1.
			int TransNumber = 1;
			if(TransType == "RFI") {
				IReturnFromIssueTransaction oReturnIssue = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
				// For RFI the issue loaded is the one being returned from; for RTV the direct
				// shipment transaction number is loaded as an issue transaction.
				TransNumber = oReturnIssue.FromTransactionNumber.TransactionNumber;
			}
			else if(TransType == "RTV") {
				IReturnToVendorTransaction oReturnVendor = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
				TransNumber = oReturnVendor.DirectShipmentTransactionNumber.TransactionNumber;
			}
			
			IIssueTransaction oIssue = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
			oIssue.TransactionNumber = TransNumber;
			result += oIssue.LoadByKey();
			
			if(result.IsSuccess) {			
				// The stock key is looked up only for RFI; for RTV it stays 0 and is not used,
				// since the RTV branches filter by receipt transaction and part.
				int StockInformationKey = 0;
				if(TransType == "RFI") {
					result += GetStockInformationKey(oIssue.StockArea.StockAreaKey, oIssue.StockInformation.StockLocation.StockLocationKey, oIssue.StockInformation.Part.PartKey, out StockInformationKey);
				}
				if(result.IsSuccess) {
					// The work source is chosen in the same priority as the costing method: work
					// order, then group project, then service request.
					if(oIssue.WorkOrder.WorkOrderNumber > 1) {
						IWorkOrder oWrkOrd = oIssue.WorkOrder;
						// RFI adds up ActualIssueQuantity of every issue on this stock record and
						// work order, then QuantityUsed of every material cost on them. For
						// example, issues of 4 and 6 give 10 issued, and costs of 3 and 4 give 7
						// costed.
						if(TransType == "RFI") {
							IIssueTransactionCollection icolIssue = (IIssueTransactionCollection)this.NewComponent("Welririx.Inventory.IssueTransactionCollection");
							icolIssue.StockInformation = StockInformationKey;
							icolIssue.WorkOrder = oWrkOrd.WorkOrderNumber;
							result += icolIssue.Load();

							if (result.IsSuccess) {
								foreach (IIssueTransaction oResourceIssue in icolIssue) {
									numPartsIssued += oResourceIssue.ActualIssueQuantity;
								}
			
								IMaterialCostCollection iMatColl = (IMaterialCostCollection)NewComponent("Welririx.WorkManagement.MaterialCostCollection");
								if (iMatColl != null) {
									iMatColl.StockInformation = StockInformationKey;
									iMatColl.WorkOrder = oWrkOrd.WorkOrderNumber;
									result += iMatColl.Load();

									if (result.IsSuccess) {
									   foreach (IMaterialCost matCost in iMatColl) {
											numPartsCosted += matCost.QuantityUsed;
										}
								   }
								}
							}
						}
						else if(TransType == "RTV") {
							// RTV takes only this issue's quantity as issued; costed adds up the
							// costs tied to its receipt transaction and part.
							numPartsIssued = oIssue.ActualIssueQuantity;
							
							IMaterialCostCollection iMatColl = (IMaterialCostCollection)NewComponent("Welririx.WorkManagement.MaterialCostCollection");
							if (iMatColl != null) {
								iMatColl.DirectShipmentTransaction = oIssue.ReceiptTransactionNumber.TransactionNumber;
								iMatColl.Part = oIssue.Part.PartKey;
								iMatColl.WorkOrder = oWrkOrd.WorkOrderNumber;
								result += iMatColl.Load();

								if (result.IsSuccess) {
								   foreach (IMaterialCost matCost in iMatColl) {
										numPartsCosted += matCost.QuantityUsed;
									}
							   }
							}
						}
					}
					else if(oIssue.GroupProject.GroupProjectKey > 1) {
						// The group project path follows the same pattern, with costs read from
						// GroupProjectPartCost records.
						IGroupProject oGroupProj = oIssue.GroupProject;
						if(TransType == "RFI") {
							IIssueTransactionCollection icolIssue = (IIssueTransactionCollection)this.NewComponent("Welririx.Inventory.IssueTransactionCollection");
							icolIssue.StockInformation = StockInformationKey;
							icolIssue.GroupProject = oGroupProj.GroupProjectKey;
							result += icolIssue.Load();

							if (result.IsSuccess) {
								foreach (IIssueTransaction oResourceIssue in icolIssue) {
									numPartsIssued += oResourceIssue.ActualIssueQuantity;
								}
			
								IGroupProjectPartCostCollection iMatColl = (IGroupProjectPartCostCollection)NewComponent("Welririx.WorkManagement.GroupProjectPartCostCollection");
								if (iMatColl != null) {
									iMatColl.StockInformation = StockInformationKey;
									iMatColl.GroupProject = oGroupProj.GroupProjectKey;
									result += iMatColl.Load();

									if (result.IsSuccess) {
									   foreach (IGroupProjectPartCost matCost in iMatColl) {
											numPartsCosted += matCost.QuantityUsed;
										}
								   }
								}
							}
						}
						else if(TransType == "RTV") {
							numPartsIssued = oIssue.ActualIssueQuantity;
							
							IGroupProjectPartCostCollection iMatColl = (IGroupProjectPartCostCollection)NewComponent("Welririx.WorkManagement.GroupProjectPartCostCollection");
							if (iMatColl != null) {
								iMatColl.DirectShipmentTransaction = oIssue.ReceiptTransactionNumber.TransactionNumber;
								iMatColl.Part = oIssue.Part.PartKey;
								iMatColl.GroupProject = oGroupProj.GroupProjectKey;
								result += iMatColl.Load();

								if (result.IsSuccess) {
								   foreach (IGroupProjectPartCost matCost in iMatColl) {
										numPartsCosted += matCost.QuantityUsed;
									}
							   }
							}
						}
					}
					else if(oIssue.ServiceRequestNumber.ServiceRequestNumber > 1) {
						// The service request path follows the same pattern, with costs read from
						// MaterialInspectionCost records.
						IServiceRequest oServiceReq = oIssue.ServiceRequestNumber;
						if(TransType == "RFI") {
							IIssueTransactionCollection icolIssue = (IIssueTransactionCollection)this.NewComponent("Welririx.Inventory.IssueTransactionCollection");
							icolIssue.StockInformation = StockInformationKey;
							icolIssue.ServiceRequestNumber = oServiceReq.ServiceRequestNumber;
							result += icolIssue.Load();

							if (result.IsSuccess) {
								foreach (IIssueTransaction oResourceIssue in icolIssue) {
									numPartsIssued += oResourceIssue.ActualIssueQuantity;
								}
			
								IMaterialInspectionCostCollection iMatColl = (IMaterialInspectionCostCollection)NewComponent("Welririx.CRM.MaterialInspectionCostCollection");
								if (iMatColl != null) {
									iMatColl.StockInformation = StockInformationKey;
									iMatColl.ServiceRequest = oServiceReq.ServiceRequestNumber;
									result += iMatColl.Load();

									if (result.IsSuccess) {
									   foreach (IMaterialInspectionCost matCost in iMatColl) {
											numPartsCosted += matCost.QuantityUsed;
										}
								   }
								}
							}
						}
						else if(TransType == "RTV") {
							numPartsIssued = oIssue.ActualIssueQuantity;
							
							IMaterialInspectionCostCollection iMatColl = (IMaterialInspectionCostCollection)NewComponent("Welririx.CRM.MaterialInspectionCostCollection");
							if (iMatColl != null) {
								iMatColl.DirectShipmentTransaction = oIssue.ReceiptTransactionNumber.TransactionNumber;
								iMatColl.Part = oIssue.Part.PartKey;
								iMatColl.ServiceRequest = oServiceReq.ServiceRequestNumber;
								result += iMatColl.Load();

								if (result.IsSuccess) {
								   foreach (IMaterialInspectionCost matCost in iMatColl) {
										numPartsCosted += matCost.QuantityUsed;
									}
							   }
							}
						}
					}
				}
			}
			// Both outputs start at 0, so a failed load leaves 0 or a partial sum. If the cost
			// load fails, costed stays 0 and the caller treats everything issued as uncosted.
			return result;
		}  	

	}
}
