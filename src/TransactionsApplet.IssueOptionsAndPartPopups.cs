/*
 * Records issued material as cost lines against a group project or a service request, and runs the
 * popups an issue screen uses to pick another stock location, a substitute part, or a part and
 * location. IssueFromOther and IssueSubPart query stock rows and open a lookup. Its close handler
 * saves the chosen stock key and part number into state and closes the modal with
 * "RunIssueForDifferentLocation". That call reloads the stock and saves the issue. Steps pass data
 * through state values such as "PartKey", "QtyAvailable", "PageViewer" and "TransactionType", and
 * through the transaction components held in CompList.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Security.Cryptography;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Extensibility;
using Welririx.Extensibility.Tables;
using Welririx.Extensibility.Lookups;

using Welririx.Inventory;
using Welririx.Resources;
using Welririx.WorkManagement;
using Welririx.CRM;

namespace Welririx.Inventory.Transactions
{
	public partial class TransactionsApplet : TransactionBaseApplet
	{

		/// <summary>
		/// Builds a group project part-cost record from an issue and saves it. For a normal issue
		/// it fills the stock area, an optional location, the part and the stock record by ID and
		/// loads each one. For a direct-ship issue it takes the part from the issue and links the
		/// direct shipment transaction instead. The combined result is checked only after
		/// BeginTransaction, which decides whether the record is added.
		/// </summary>
		protected Result AddGroupProjectNewMaterialUsageAutoRecord(IIssueTransaction issueTransaction, bool bIsDirectShip)
		{
			Result res = Result.Success;

			IGroupProjectPartCost matcost = (IGroupProjectPartCost)NewComponent("Welririx.WorkManagement.GroupProjectPartCost");
			if (!bIsDirectShip)
			{
				matcost.StockInformation.StockArea.StockArea = issueTransaction.StockInformation.StockArea.StockArea;
				matcost.StockInformation.StockArea.IsDeleted = 0;
				res += matcost.StockInformation.StockArea.LoadByID();
				String strLoc = issueTransaction.StockInformation.StockLocation.LocationName;
				// The location is loaded only when the issue names one; an empty name leaves the
				// cost record's location unloaded.
				if (strLoc.Length > 0)
				{
					matcost.StockInformation.StockLocation.IsDeleted = 0;
					matcost.StockInformation.StockLocation.LocationName = strLoc;
					matcost.StockInformation.StockLocation.StockArea.IsDeleted = 0;
					matcost.StockInformation.StockLocation.StockArea.StockArea = issueTransaction.StockInformation.StockArea.StockArea;
					// Both the area name and the area key of the issue's location are copied, so
					// the location is looked up within its own stock area.
					matcost.StockInformation.StockLocation.StockArea.StockAreaKey = issueTransaction.StockInformation.StockLocation.StockArea.StockAreaKey;
					res += matcost.StockInformation.StockLocation.LoadByID();
				}
				matcost.StockInformation.Part.PartNumber = issueTransaction.Part.PartNumber;
				matcost.StockInformation.Part.IsDeleted = 0;
				res += matcost.StockInformation.Part.LoadByID();
				matcost.StockInformation.IsDeleted = 0;
				res += matcost.StockInformation.LoadByID();
			}
			else 
			{
				matcost.Part = issueTransaction.Part;
				matcost.DirectShipmentTransaction.TransactionNumber = issueTransaction.TransactionNumber;
			}
			matcost.TransactionNumber.TransactionNumber = issueTransaction.TransactionNumber;
			matcost.QuantityUsed = issueTransaction.Quantity;
			// HTML is stripped from the comment, which is then cut to 300 characters. For example,
			// 450 characters of text keep only the first 300.
			String strComment = HtmlUtils.ExtractHtmlText(issueTransaction.Comments);
			if (strComment.Length > 300)
				strComment = strComment.Substring(0, 300);
			matcost.Comments = strComment;
			matcost.ChargeDateTime = issueTransaction.TransactionDateTime;
			matcost.GroupProject.GroupProjectKey = issueTransaction.GroupProject.GroupProjectKey;
			matcost.Part.PartNumber = issueTransaction.Part.PartNumber;
			matcost.Rate = issueTransaction.UnitCost;
			// Total cost is rate times quantity, computed as a double and cast back to decimal; a
			// rate of 2.50 with quantity 4 gives 10.00.
			matcost.TotalCost = (decimal)((double)matcost.Rate * matcost.QuantityUsed);
			matcost.SourceBudgetKey.BudgetNumberKey = issueTransaction.SourceBudgetKey.BudgetNumberKey;
			matcost.DestinationBudgetKey.BudgetNumberKey = issueTransaction.DestinationBudgetKey.BudgetNumberKey;

			// The Add and the link to the project share one named transaction, "AddMatCost". Every
			// failure branch rolls back under that same name.
			res += matcost.BeginTransaction("AddMatCost");
			if (res.IsSuccess)
			{
				if (matcost.Part != null)
				{
					matcost.Part.IsDeleted = 0;
				}
				
				res += matcost.Add();
				if (res.IsSuccess)
				{
					IGroupProject grpProject = issueTransaction.GroupProject;
					// The record is attached to the project's part-cost collection only after its
					// own Add succeeds. Commit happens only when both steps succeed.
					res += grpProject.GroupProjectPartCosts.Add(matcost);
					if (res.IsSuccess)
					{
						res += matcost.CommitTransaction("AddMatCost");
					}
					else
					{
						res += matcost.RollBackTransaction("AddMatCost");
					}
				}
				else
				{
					res += matcost.RollBackTransaction("AddMatCost");
				}
			}
			else
			{
				res += matcost.RollBackTransaction("AddMatCost");
			}

			return res;
		}

		/// <summary>
		/// Overload for ordinary, non direct-ship issues.
		/// </summary>
		protected Result AddServiceRequestNewMaterialUsageAutoRecord(IIssueTransaction issueTransaction)
		{
			return AddServiceRequestNewMaterialUsageAutoRecord(issueTransaction, false);
		}

		/// <summary>
		/// Same flow as the group project version, but it builds a material inspection cost and
		/// attaches it to the issue's service request.
		/// </summary>
		protected Result AddServiceRequestNewMaterialUsageAutoRecord(IIssueTransaction issueTransaction, bool bIsDirectShip)
		{
			Result res = Result.Success;

			IMaterialInspectionCost matcost = (IMaterialInspectionCost)NewComponent("Welririx.CRM.MaterialInspectionCost");
			if (!bIsDirectShip)
			{
				matcost.StockInformation.StockArea.StockArea = issueTransaction.StockInformation.StockArea.StockArea;
				matcost.StockInformation.StockArea.IsDeleted = 0;
				res += matcost.StockInformation.StockArea.LoadByID();
				String strLoc = issueTransaction.StockInformation.StockLocation.LocationName;
				if (strLoc.Length > 0)
				{
					matcost.StockInformation.StockLocation.IsDeleted = 0;
					matcost.StockInformation.StockLocation.LocationName = strLoc;
					matcost.StockInformation.StockLocation.StockArea.IsDeleted = 0;
					matcost.StockInformation.StockLocation.StockArea.StockArea = issueTransaction.StockInformation.StockArea.StockArea;
					matcost.StockInformation.StockLocation.StockArea.StockAreaKey = issueTransaction.StockInformation.StockLocation.StockArea.StockAreaKey;
					res += matcost.StockInformation.StockLocation.LoadByID();
				}
				matcost.StockInformation.Part.PartNumber = issueTransaction.Part.PartNumber;
				matcost.StockInformation.Part.IsDeleted = 0;
				res += matcost.StockInformation.Part.LoadByID();
				matcost.StockInformation.IsDeleted = 0;
				res += matcost.StockInformation.LoadByID();
			}
			else 
			{
				matcost.Part = issueTransaction.Part;
				matcost.DirectShipmentTransaction.TransactionNumber = issueTransaction.TransactionNumber;

			}
			
			matcost.TransactionNumber.TransactionNumber = issueTransaction.TransactionNumber;
			matcost.QuantityUsed = issueTransaction.Quantity;
			String strComment = HtmlUtils.ExtractHtmlText(issueTransaction.Comments);
			if (strComment.Length > 300)
				strComment = strComment.Substring(0, 300);
			matcost.Comments = strComment;
			matcost.ChargeDateTime = issueTransaction.TransactionDateTime;
			// The service request is linked through the number carried on the issue, not through a
			// loaded object.
			matcost.ServiceRequest.ServiceRequestNumber = issueTransaction.ServiceRequestNumber.ServiceRequestNumber;
			matcost.Rate = issueTransaction.UnitCost;
			matcost.Part.PartNumber = issueTransaction.Part.PartNumber;
			matcost.TotalCost = (decimal)((double)matcost.Rate * matcost.QuantityUsed);
			matcost.SourceBudgetKey.BudgetNumberKey = issueTransaction.SourceBudgetKey.BudgetNumberKey;
			matcost.DestinationBudgetKey.BudgetNumberKey = issueTransaction.DestinationBudgetKey.BudgetNumberKey;

			res += matcost.BeginTransaction("AddMatCost");
			if (res.IsSuccess)
			{
				if (matcost.Part != null)
				{
					matcost.Part.IsDeleted = 0;
				}

				res += matcost.Add();
				if (res.IsSuccess)
				{
					Welririx.CRM.IServiceRequest serviceReq = issueTransaction.ServiceRequestNumber;
					// Linking to the service request's MaterialInspectionCosts comes after Add, so
					// a failure here rolls back the added record.
					res += serviceReq.MaterialInspectionCosts.Add(matcost);
					if (res.IsSuccess)
					{
						res += matcost.CommitTransaction("AddMatCost");
					}
					else
					{
						res += matcost.RollBackTransaction("AddMatCost");
					}
				}
				else
				{
					res += matcost.RollBackTransaction("AddMatCost");
				}
			}
			else
			{
				res += matcost.RollBackTransaction("AddMatCost");
			}

			return res;
		}

		/// <summary>
		/// Lists every stock record of the part in state "PartKey", one row per stock key. The
		/// inner join to the lot table keeps only stock that has lot rows, and sums their
		/// quantities. MAX pulls the single part, area and location value per group. For example,
		/// lots of 3 and 5 under one stock key give one row with quantity 8. The chosen row comes
		/// back through OnCloseLocWinForIssue.
		/// </summary>
		public Result IssueFromOther()
		{
			Result res = Result.Success;
			EventDelegate del = new EventDelegate(OnCloseLocWinForIssue);
			DataSet data;

			Int32 nPartKey = System.Convert.ToInt32(GetStateValue("PartKey"));
			string sSQL =
				"select s.stkkey, max(p.prtno) as PartNumber, max(a.stkarea) as StockArea, max(l.stkloc) as StockLocation, sum(QTY) as Quantity " +
				"from inventory.prtstk s, inventory.prtarea a, inventory.prtloc l, inventory.prtltsk lot, inventory.prtcat p " +
				"where s.stkareakey = a.stkareakey and s.stklockey = l.stklockey and s.prtkey = p.prtkey and s.stkkey = lot.stkkey and p.prtkey = " + nPartKey +
				" group by s.stkkey";

			res = DataServices.ExecSQL(CurrentUser.GetProvider(), sSQL, null, out data);
			// Captions are renamed so the lookup grid exposes cells as "StockInformationKey",
			// "PartNumber" and so on, which the close handler reads by name. ToUpper makes the
			// match ignore the provider's column-name casing.
			if (data != null && data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
			{
				foreach (DataColumn column in data.Tables[0].Columns)
				{
					switch(column.ColumnName.ToUpper())
					{
						case "STKKEY":
							column.Caption = "StockInformationKey";
							break;
						case "PARTNUMBER":
							column.Caption = "PartNumber";
							break;
						case "STOCKAREA":
							column.Caption = "StockArea";
							break;
						case "STOCKLOCATION":
							column.Caption = "StockLocation";
							break;
						case "QUANTITY":
							column.Caption = "Quantity";
							break;
					}
				}
			}

			// Opens the lookup whenever the query succeeds and returns a table, even when that
			// table has no rows.
			if (res.IsSuccess && data.Tables.Count > 0)
			{
				res = OpenCustomSearchWindow(del, true, false, PagePath + "/LocationLookup.ascx", data.Tables[0]);
			}

			return res;

		}

		/// <summary>
		/// Close handler shared by the alternate-location and substitute lookups. With several rows
		/// selected, each row overwrites the same state keys, so the last row wins. Closing the
		/// modal names the next step, "RunIssueForDifferentLocation".
		/// </summary>
		public Result OnCloseLocWinForIssue(params object[] obj)
		{
			Result res = Result.Success;

			if (obj != null && obj.Length > 0 && obj[0] is GridState)
			{
				GridState gridState = (GridState)obj[0];
				if (gridState != null && gridState.SelectedRows.Count > 0)
				{
					foreach (GridState.GridRow gridRow in gridState.SelectedRows)
					{
						SaveStateValue("StockInformationKey", gridRow.Cells["StockInformationKey"].Value);
						SaveStateValue("SubPartNumber", gridRow.Cells["PartNumber"].Value);
					}
					res = CloseModalView("RunIssueForDifferentLocation");
				}
			}
			return res;
		}

		/// <summary>
		/// Points the current issue at the stock record chosen in the lookup, using the state saved
		/// by OnCloseLocWinForIssue, then saves the issue.
		/// </summary>
		public Result RunIssueForDifferentLocation()
		{
			Result res = Result.Success;
			IIssueTransaction transaction = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
			Int32 nStockKey = 0;
			String strPartNumber = "";
			
			// These parses run outside the try block, so a missing or non-numeric state value is
			// not turned into a Result.
			nStockKey = Int32.Parse(GetStateValue("StockInformationKey").ToString());
			strPartNumber = GetStateValue("SubPartNumber").ToString();

			try
			{
				if (transaction != null)
				{
					transaction.StockInformation.StockInformationKey = nStockKey;
					res = transaction.StockInformation.LoadByKey();
					// The stock area is taken from the newly loaded stock record so that the area
					// matches the chosen row. The part number becomes the selected one, which may
					// be a substitute.
					transaction.StockArea = transaction.StockInformation.StockArea;
					transaction.Part.PartNumber = strPartNumber;
				}
			}
			catch (Exception except)
			{
				res = new Result(except);
				OpenErrorBox(except);
			}

			if (res.IsSuccess && transaction != null)
			{
				// A part that is neither serialized nor lot-tracked is saved directly. All other
				// parts go through PreSaveIssue first.
				if (!transaction.StockInformation.Part.IsSerialized && !transaction.StockInformation.Part.IsTrackedByLotNumber)
				{
					res = SaveIssue();				
				}
				else
				{
					res = PreSaveIssue();				
				}
			}

			return res;
		}

		/// <summary>
		/// Same lookup as IssueFromOther, but its rows are stock of the parts listed in prtsub as
		/// substitutes for "PartKey". sub.prtkey matches the original part and sub.subprtkey
		/// matches the stock's part. The shared close handler stores the substitute's number in
		/// "SubPartNumber".
		/// </summary>
		public Result IssueSubPart()
		{
			Result res = Result.Success;
			EventDelegate del = new EventDelegate(OnCloseLocWinForIssue);
			DataSet data;

			Int32 nPartKey = System.Convert.ToInt32(GetStateValue("PartKey"));
			string sSQL = 
				"select s.stkkey, max(p.prtno) as PartNumber, max(a.stkarea) as StockArea, max(l.stkloc) as StockLocation, sum(QTY) as Quantity " +
				"from inventory.prtstk s, inventory.prtarea a, inventory.prtloc l, inventory.prtltsk lot, inventory.prtcat p, inventory.prtsub sub " +
				"where s.stkareakey = a.stkareakey and s.stklockey = l.stklockey and s.prtkey = p.prtkey and s.stkkey = lot.stkkey and sub.subprtkey = s.prtkey " +
				"and sub.prtkey = " + nPartKey +
				" group by s.stkkey";

			res = DataServices.ExecSQL(CurrentUser.GetProvider(), sSQL, null, out data);
			if (data != null && data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
			{
				foreach (DataColumn column in data.Tables[0].Columns)
				{
					switch(column.ColumnName.ToUpper())
					{
						case "STKKEY":
							column.Caption = "StockInformationKey";
							break;
						case "PARTNUMBER":
							column.Caption = "PartNumber";
							break;
						case "STOCKAREA":
							column.Caption = "StockArea";
							break;
						case "STOCKLOCATION":
							column.Caption = "StockLocation";
							break;
						case "QUANTITY":
							column.Caption = "Quantity";
							break;
					}
				}
			}

			if (res.IsSuccess && data.Tables.Count > 0)
			{
				res = OpenCustomSearchWindow(del, true, false, PagePath + "/SubstituteLookup.ascx", data.Tables[0]);
			}
			return res;
		}

		/// <summary>
		/// Closes the modal and names RunTheIssue as the step to run next.
		/// </summary>
		public Result IssueAll()
		{
			return CloseModalView("RunTheIssue");
		}

		public Result RunTheIssue()
		{
			// Sets "IssueQtySpecified" in state before SaveIssue runs.
			SaveStateValue("IssueQtySpecified", true);
			return SaveIssue();
		}

		/// <summary>
		/// Lowers the issue quantity to what is available, then closes the modal so that
		/// "SaveIssueWithNoValidation" runs. The modal stays open if the adjustment fails.
		/// </summary>
		public Result IssueAvailable()
		{
			Result result = Result.Success;

			IIssueTransaction transaction = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);

			result = RunTheIssueAgain();

			if (result.IsSuccess)
			{
				result = CloseModalView("SaveIssueWithNoValidation");
			}


			return result;
		}

		/// <summary>
		/// Converts the base-unit amount in state "QtyAvailable" into units of issue. It divides by
		/// QuantityPerUOI only when that is above 1. For example, 24 available at 12 per unit gives
		/// a quantity of 2. A factor of 1, 0 or less leaves the divisor at 1.
		/// </summary>
		public Result RunTheIssueAgain()
		{
			Result result = Result.Success;
			try
			{
				IIssueTransaction transaction = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
				if (transaction != null)
				{
					double dUOI = 1;
					double dQtyAvail = double.Parse(GetStateValue("QtyAvailable").ToString());

					if(transaction.StockInformation.QuantityPerUOI > 1)
					{
						dUOI = transaction.StockInformation.QuantityPerUOI;

					}
					transaction.Quantity = dQtyAvail / dUOI;
				}
			}
			catch (Exception except)
			{
				result = new Result(except);
				OpenErrorBox(except);
			}
			return result;
		}

		/// <summary>
		/// Opens the area, part and location popup, seeded from the screen's fields. The transfer
		/// setup view passes empty strings for area and location rather than reading those
		/// controls. The arguments go in the order area, location, part number, then the title.
		/// </summary>
		public Result OpenPartPopup()
		{
			Result result = Result.Success;
			try
			{
				String strPageViewer = GetStateValue("PageViewer").ToString();
				
				String strStockArea = null;
				String strLocation = null;
				if (strPageViewer == "TransferTransactionSetup")
				{
					strStockArea = "";
					strLocation = "";
				}
				else
				{
					strStockArea = GetControlValue("ebStockArea") as String;
					strLocation = GetControlValue("ebLocationName") as String;
				}

				string strPartNumber = GetControlValue("ebPartNumber") as String;

				result = CallChildApplet("Welririx.Inventory.Transactions.ShowAreaPartLocationApplet", 
										 new EventDelegate(PartPopupClosed),
										 new object[] { strStockArea, strLocation, strPartNumber, "Part Number Popup" });

			}
			catch (Exception except)
			{
				OpenErrorBox(except);
			}

			return result;
		}

		/// <summary>
		/// Copies the popup selection back to the screen. Outside the transfer view, the row's
		/// location goes onto the stock of the transaction component that matches
		/// "TransactionType", and its area goes into ebStockArea. Part number and description are
		/// set for every view. With several selected rows the last row's values remain. Issue and
		/// return-from-issue views then refresh units of issue, and the adjustment view refreshes
		/// the adjustment quantity.
		/// </summary>
		public Result PartPopupClosed(params object[] info)
		{
			Result result = Result.Success;
			if (info != null && info.Length > 0 && info[0] is GridState)
			{
				GridState gridState = info[0] as GridState;
				if (gridState != null && gridState.SelectedRows.Count > 0)
				{
					try
					{
						String strStockArea = null;
						String strLocation = null;
						String strPartNumber = null;
						String strPartDescription = null;


						string strPageViewer = GetStateValue("PageViewer").ToString();

						foreach (GridState.GridRow gridRow in gridState.SelectedRows)
						{
							if (strPageViewer != "TransferTransactionSetup")
							{
								strLocation = gridRow.Cells["StockInformation.StockLocation.LocationName"].Value.ToString();
								String strTransactionType = GetStateValue("TransactionType").ToString();
								switch (strTransactionType)
								{
									case "ISS":
										IIssueTransaction issTransaction = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
										issTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "RFI":
										IReturnFromIssueTransaction RFITransaction = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
										RFITransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "REC":
										IReceiptTransaction recTransaction = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);
										recTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "RTV":
										IReturnToVendorTransaction rtvTransaction = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
										rtvTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "RES":
										IPartReserveTransaction resTransaction = (IPartReserveTransaction)CompList.GetByID(m_RES_TRANSACTION);
										resTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "RFR":
										IReturnFromReserveTransaction rfrTransaction = (IReturnFromReserveTransaction)CompList.GetByID(m_RFR_TRANSACTION);
										rfrTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "ADJ":
										IStockAdjustmentTransaction adjTransaction = (IStockAdjustmentTransaction)CompList.GetByID(m_ADJ_TRANSACTION);
										adjTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "ASS":
										IAssembleTransaction assembleTransaction = (IAssembleTransaction)CompList.GetByID(m_ASS_TRANSACTION);
										assembleTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "DIS":
										IDisassembleTransaction disassembleTransaction = (IDisassembleTransaction)CompList.GetByID(m_DIS_TRANSACTION);
										disassembleTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									case "CAD":
										IAverageCostAdjustmentTransaction costAdjustTransaction = (IAverageCostAdjustmentTransaction)CompList.GetByID(m_CAD_TRANSACTION);
										costAdjustTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
									// "RFD" shares the return-to-vendor transaction component with
									// "RTV".
									case "RFD":
										IReturnToVendorTransaction rfdTransaction = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
										rfdTransaction.StockInformation.StockLocation.LocationName = strLocation;
										break;
								}
								strStockArea = gridRow.Cells["StockInformation.StockArea.StockArea"].Value.ToString();
								result = SetControlValue("ebStockArea", strStockArea);
							}

							strPartNumber = gridRow.Cells["StockInformation.Part.PartNumber"].Value.ToString();
							result = SetControlValue("ebPartNumber", strPartNumber);
							strPartDescription = gridRow.Cells["StockInformation.Part.Description"].Value.ToString();
							result = SetControlValue("ebPartDescription", strPartDescription);
						}
						
						// In the transfer view strStockArea and strLocation are still null here,
						// and neither helper below is called.
						if (strPageViewer == "IssueTransactionSetup" ||
							strPageViewer == "ReturnFromIssueTransactionSetup")
						{
							result = SetUnitsOfIssue(strPartNumber, strStockArea, strLocation);
						}
						else if (strPageViewer == "AdjustmentTransactionSetup")
						{
							result = SetAdjustmentQty(strPartNumber, strStockArea, strLocation);
						}



					}
					catch (Exception except)
					{
						// Errors are shown in an error box. The method then returns whatever
						// result was last assigned, not the exception.
						OpenErrorBox(except);
					}
				}
			}
			return result;
		}

		public Result OpenPartOnlyPopup()
		{
			// The part number is read from the control whose ID contains the ID of the control
			// that raised the event.
			String strPartNumber = GetControlValueContaining(VContext.SourceID).ToString();

			return CallChildApplet("Welririx.Inventory.Setup.PartPopupApplet",
				new EventDelegate(PartOnlyPopupClosed), new object[] {strPartNumber});
		}

		/// <summary>
		/// A bool as the first argument is treated as no selection and changes nothing. Otherwise
		/// the value is used as the part number and its description is loaded. When the part is not
		/// found, the description is set to an empty string.
		/// </summary>
		public Result PartOnlyPopupClosed(params object[] info)
		{
			Result result = Result.Success;

			if(info != null && info.Length > 0 && !(info[0] is bool))
			{
				string strPartNumber = info[0].ToString();
				string strPartDesc = "";
				

				IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
				if (part != null)
				{
					part.PartNumber = strPartNumber;
					result += part.Load();
					// The description is taken only when the load succeeds and returns data.
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						strPartDesc = part.Description;
					}
				}
				// The returned result is that of the last SetControlValue, so a failed load is not
				// reported to the caller.
				result = SetControlValue("ebPartNumber", strPartNumber);
				result = SetControlValue("ebPartDescription", strPartDesc);
			}

			return result;
		}


	}
}
