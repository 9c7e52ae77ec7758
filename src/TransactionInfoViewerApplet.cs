/*
 * Displays one inventory transaction in a popup viewer with tabbed sub-views, fills those tabs and
 * their grids from the bound component and from direct SQL over the lot-transaction tables, and
 * saves edits made in the viewer. InitView(key) first loads the record with SetViewForID and then
 * opens the popup. InitialLoad and LoadNextTransaction then swap in the viewer control and load
 * the user control for each tab that belongs to this applet. For Assembly and Disassembly they
 * also fill the stock information grid, and then leave only the current type's report command
 * visible. Saving runs UpdateTransaction's stock-area and requisition checks before
 * UpdateTransactionReturnFromPrompt updates the component inside a named transaction. Most methods
 * share page state ("PageBind", "TransactionType", "TransactionNumber") and the component list, so
 * these values must be set before any of them run.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Utilities;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Inventory.PartCatalogApplet;
using Welririx.Inventory.StockAreaSetupApplet;
using Welririx.WorkManagement;
using Welririx.CRM;
using Welririx.CRM.CRMMaster;  
using Welririx.Inventory.Transactions;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Applet Class for Transaction InfoViewer
	/// </summary>
	public class TransactionInfoViewerApplet : TransactionBaseInfoViewerApplet
	{
		/// <summary>
		/// Constructor for TransactionInfoViewerApplet.
		/// Calls the Base Class constructor to initialize the common characteristics of All Applets.
		/// </summary>
		public TransactionInfoViewerApplet() : base()
		{ }


		#region Private Constants

		/// <summary>
		/// Component-list ID that LoadTransactionListing uses to look up the listing component.
		/// </summary>
		private const string m_TRANSACTIONLISTING = "TransactionListing";

		#endregion

		#region Overriden Properties
		/// <summary>
		/// Gets the value of the custom main aspx page for this applet.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				// Every transaction type uses the same CommonViewer page under the applet's page
				// path, and both InitView overloads open this URL.
				return base.PagePath +  "/CommonViewer.aspx";
			}
		}

		/// <summary>
		/// Sets the Default Values for the Info Viewer Applet
		/// </summary>
		/// <returns>Result</returns>
		protected override Result SetDefaultValues()
		{
			// If the base call throws, the assignment never completes, so the caller gets Success
			// after the error box has been shown.
			Result result = Result.Success;
			
			try
			{
				result = base.SetDefaultValues();
			}
			catch (System.Exception exc)
			{
				OpenErrorBox(exc);
			}

			return result;
		}


		#endregion

		#region Base Implementations

		/// <summary>
		/// Overrides the Base method to Call the Popup with the New Page
		/// </summary>
		/// <returns>Returns the Result</returns>
		public override Result InitView()
		{
			return OpenWindow (PageUrl, 800, 636);
		}

		/// <summary>
		/// Overrides the base method to Call the Popup with the New Page after Loading the PK passed
		/// </summary>
		/// <returns>Returns the Result</returns>
		public override Result InitView(object objKey)
		{
			// The record must load before the popup opens because the popup binds to it; when the
			// load fails, no window is opened.
			Result result = Result.Success;
			try
			{
				result = SetViewForID(objKey);
				if (result.IsSuccess)
				{
					result = InitView();
				}
				else
				{
					string message = "LoadError";
					// The key "LoadError" is passed both as the lookup key and as the by-ref
					// target, so message holds the localized text afterwards, and the lookup's own
					// Result is merged into the failure result.
					result += LoadLocalString(ref message, message);
					OpenMessageBox(message);	
				}
			}
			catch (System.Exception exc)
			{
				OpenErrorBox(exc);
			}

			return result;
		}
		#endregion
		/// <summary>
		/// Bind the data to the screen.
		/// </summary>
		/// <returns>OK</returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			try
			{
				// The viewer control goes into the "UCCViewer" region first, because the tab pane
				// that the loop below walks lives inside that swapped-in content.
				string pageUrl = GetPageUrl();
				CmdSwapView swapView;
				result = this.SwapView ("UCCViewer", pageUrl + ".ascx", out swapView);

				result = base.InitialLoad();

				//Build up the swap view
				TabPane tabControl = (TabPane)swapView.Content.FindControl("tpTRInfoViewer");

				// Only tabs whose moniker matches this applet's moniker are loaded and stamped
				// with this instance ID, and each tab's Method picks its user control. For
				// example, Method "SwapTab_Comments" loads PagePath + "/" + pageUrl +
				// "_Comments.ascx". The Serialized and LotTracked tabs use fixed control names
				// that do not depend on pageUrl.
				foreach (TabPage tabPage in tabControl.Controls)
				{
					if (tabPage.Moniker == this.VContext.Moniker.MonikerName)
					{
						tabPage.AppletId = this.VContext.InstanceId;
						switch (tabPage.Method)
						{
							case "SwapTab_Information":
								result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_Information.ascx");
								// The Reopen PO checkbox lives on the Information tab, so it can
								// only be set after that tab's content has been loaded.
								result += CheckReopenPO();
								break;
							case "SwapTab_Comments":
								result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_Comments.ascx");
								break;
							case "SwapTab_AssociatedInformation":
								result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_AssociatedInformation.ascx");
								break;
							case "SwapTab_VendorInformation":
								result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_VendorInformation.ascx");
								break;
							case "SwapTab_PartsUsed":
								result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_PartsUsed.ascx");
								break;
							case "SwapTab_PartsDisassembled":
								result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_PartsDisassembled.ascx");
								break;
							case "SwapTab_Serialized":
								result = tabPage.LoadContent (this.PagePath + "/Serialized_TransactionViewer.ascx");
								// The tracked-parts grids sit inside the tab content just loaded,
								// so they are filled immediately after LoadContent.
								result += LoadTrackedParts();
								break;
							case "SwapTab_LotTracked":
								result = tabPage.LoadContent (this.PagePath + "/Lottracked_TransactionViewer.ascx");
								result += LoadTrackedParts();
								break;
						}
						// When Method matches no case, result keeps the previous tab's value, so
						// the tab is still mapped with ToWindowObjects as long as that earlier
						// value succeeded.
						if (result.IsSuccess)
						{
							result = this.ToWindowObjects (tabPage.Content);
						}
						// The first failing tab ends the loop, and any later matching tabs are
						// left without content.
						if (result.HasFailed)
						{
							break;
						}
					}
				}

				
				// Only Assembly and Disassembly transactions get the stock information grid filled
				// from this transaction's lot rows, because LoadAssemblyInfoGrid builds its SELECT
				// only for those two types.
				string strTransType = GetStateValue("TransactionType") as string;
				if (strTransType == TransactionTypes.Assembly || strTransType == TransactionTypes.Disassembly)
				{
					Grid gd = FindControl("gdStockInformation") as Grid;
					GridState gridState = gd.State;
					// The state value is converted through ToString and int.Parse, so it must hold
					// something whose text is an integer.
					int transNo = int.Parse (this.GetStateValue("TransactionNumber").ToString());
					result = LoadAssemblyInfoGrid(gridState, transNo, strTransType);
				}

				// Report filtering runs for every transaction type, after the grid has been
				// filled.
				result += 	FilterTransactionReports(strTransType);
				
			}
			catch (System.Exception exc)
			{
				OpenErrorBox(exc);
			}

			return result;
		}

		/// <summary>
		/// For RFD Transaction , sets the CheckBox Reopen PO , If there is a PO Associated.
		/// </summary>
		/// <returns></returns>
		protected Result CheckReopenPO()
		{
			Result result = Result.Success;
			string transType = GetStateValue("TransactionType") as string;
			// The state value is upper-cased before the comparison, so it matches only if the
			// ReturnFromDelinquent constant's text is itself upper case.
			if(transType.ToUpper() == TransactionTypes.ReturnFromDelinquent)
			{
				object trans = this.CompList.GetByID ("ReturnToVendorTransaction");
				if (trans != null && trans is IReturnToVendorTransaction)
				{
					IReturnToVendorTransaction rtv = (IReturnToVendorTransaction)trans;
					// A delivery key above 1 is taken to mean a purchase order delivery is
					// attached. This method only ever ticks the box and never clears it.
					if (rtv.PurchaseOrderDelivery.PurchaseOrderDeliveryKey > 1)
					{
						CheckBox cbReopenPO = this.FindControl("cbReopenPO") as CheckBox;
						if (cbReopenPO != null)
						{
							cbReopenPO.Checked = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// filter the transaction report command
		/// </summary>
		/// <param name="currentTransType">Text of current transaction type</param>
		/// <returns></returns>
		protected Result FilterTransactionReports(string currentTransType)
		{
			// Every listed type's report command on btReports is hidden first, and then the
			// current type's command is made visible. The final call must stay last; otherwise one
			// of the blanket hides would switch the current report off again. A type that is not
			// in the list is still made visible by the last call.
			Result result = Result.Success;

			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.Adjustment,
																			   false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.Receipt, false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.Assembly, false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.Disassembly,
																			   false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.Reservation, false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.Transfer, false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.Issue, false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.DirectIssue, false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.CarryAdjust,
																			   false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.ReturnFromIssue, false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.ReturnToVendor, false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.ReturnFromDelinquent,
																			   false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.ReturnFromReservation,
																			   false));
			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true,
																			   TransactionTypes.Revalue, false));

			result += Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btReports", true, currentTransType, true));

			return result;
		}
		
		/// <summary>
		/// Update the Transaction.
		/// </summary>
		/// <returns>OK then update the database</returns>
		public Result UpdateTransaction()
		{
			Result result = Result.Success;
			bool validated = true;

			//Start StockArea Check
			string controlKey = GetStateValue("PageBind").ToString();
			// The page state value "PageBind" is the component-list ID of the record being edited,
			// and every save and open-applet method resolves the component this way.
			IComponent comp = CompList.GetByID(controlKey);
			string transType = (string)comp.GetProperty("TransType");
			int stockAreaKey = 0;
			string message = "";
			
			// A StockInformation area key of 0 or 1 counts as unset and falls back to
			// StockArea.StockAreaKey. For example, a StockInformation key of 1 with a StockArea
			// key of 57 means area 57 is checked.
			stockAreaKey = (int)comp.GetProperty("StockInformation.StockArea.StockAreaKey");
			if (stockAreaKey == 0 || stockAreaKey == 1)
				stockAreaKey = (int)comp.GetProperty("StockArea.StockAreaKey");

			// Only these eight types are checked for stock-area access, so ReturnToVendor, Revalue
			// and the other return types skip this check.
			if (transType == TransactionTypes.Issue || transType == TransactionTypes.Receipt ||
				        transType == TransactionTypes.Transfer || transType == TransactionTypes.Reservation ||
				        transType == TransactionTypes.Adjustment || transType == TransactionTypes.Assembly ||
				        transType == TransactionTypes.Disassembly || transType == TransactionTypes.CarryAdjust)
			{
					
				if (!HaveStockAreaAccRight(stockAreaKey))
				{
					validated = false;
						
					// On denial the same command used after a successful save is queued, and then
					// the localized "NoStockAreaAccess" message is shown. The method returns
					// Success without saving.
					this.Page.AddCommand(new CmdUpdateRecordSuccess());
					string updateFailed = "NoStockAreaAccess";
					LoadLocalString(ref updateFailed, updateFailed);
					OpenMessageBox (updateFailed);
				}
			}


			if (validated)
			{
				// The requisition check runs only when the page has both requisition edit boxes
				// with non-null values.
				if (this.GetControlValueContaining("ebRequisition") != null && this.GetControlValueContaining("ebRequisitionLineItem") != null)
				{
					int reqKEY = (int)comp.GetProperty("RequisitionLineItem.Requisition.RequisitionKey");
					int reqLi = (int)comp.GetProperty("RequisitionLineItem.LineItem");

					if (reqKEY > 1 || reqLi != 0)
					{
						if (reqKEY > 1 && reqLi > 0)
						{
							ILineItemSingle li = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");
					
							li.LineItem = reqLi;
							li.Requisition.RequisitionKey = reqKEY;
							// The line item is identified by its line number plus its parent
							// requisition key.
							result = li.LoadByID();	
						
							if (result.IsSuccess && !result.IsNoDataFound)
							{
								// The line item must be an Inventory request, be in one of the
								// five issue or receipt statuses, and carry a part number equal to
								// the transaction's part; each failure sets its own localized
								// message.
								if (li.RequestType == RequisitionRequestType.Inventory)
								{
									if  (li.Status == RequisitionStatus.Issued || li.Status == RequisitionStatus.OpenforIssuing ||
										li.Status == RequisitionStatus.PartiallyIssued || li.Status == RequisitionStatus.Receipted ||
										li.Status == RequisitionStatus.PartiallyReceipted)
									{
										string trxPartNo = (string)(comp.GetProperty("Part.PartNumber"));
										string lipartNo = li.Part.PartNumber;

										// An empty or null part number on the line item is
										// rejected with "RequisitionLIPartRequired" rather than
										// being treated as a match.
										if (lipartNo != null && lipartNo != "")
										{
											if (trxPartNo != lipartNo)
											{
												validated = false;
												message =  LoadLocalString("PartNotMatch");
											}
										}
										else
										{
											validated = false;
											message =  LoadLocalString("RequisitionLIPartRequired");
										}
									}
									else
									{
										validated = false;
										message =  LoadLocalString("InvalidStateForIssueTrans");
									}
								}
								else
								{
									validated = false;
									message =  LoadLocalString("InvalidRequestType");
								}
							}
						
							else
							{
								validated = false;
								message =  LoadLocalString("InvalidRequisitionLineItem");
							}
						}
						else
						{
							validated = false;
							message =  LoadLocalString("BothRequisitionAndLineItem");
						}
					}
					// A single message box shows whichever validation message was set last, and
					// its Result is merged into the returned result.
					if (!validated)
					{
						result += OpenMessageBox(message);
					}
				}
			}
			// The actual save happens only after both the stock-area and the requisition checks
			// have passed.
			if (validated)
			{
				result += UpdateTransactionReturnFromPrompt();
				return result;
			}
			else
				return result;
		}

		/// <summary>
		/// The method carry on the decision from the popup box - "Do you want to carry on?"
		/// </summary>
		/// <param name="val">user's Ok respond ("Ok" or "Cancel")</param>
		/// <returns></returns>
		public Result UpdateTransactionDecision(params object[] val)
		{
			Result result = Result.Success;
			// Only the exact string "Ok" in the first argument continues the save; null, empty or
			// any other reply returns Success and changes nothing.
			if (val != null && val.Length > 0 && ((string)val[0] == "Ok"))
			{
				result = UpdateTransactionReturnFromPrompt();				
			}
			return result;
		}

		/// <summary>
		/// return back to Update Transaction to carry on related actions
		/// </summary>
		/// <returns></returns>
		public Result UpdateTransactionReturnFromPrompt()
		{
			Result result = Result.Success;

			// Page controls are validated first and child applets second, and the save runs only
			// if the child result is a success with Information severity.
			if (ValidatePageControls())
			{
				result = this.ValidateChildApplets();
				if (result.IsSuccess && result.Severity == ResultSeverity.Information)
				{
					string controlKey = GetStateValue("PageBind").ToString();
					IComponent comp = CompList.GetByID(controlKey);
					if (comp != null)
					{
						try
						{
							string transName = "UpdateTrans";
							// The budget-code refresh and the update share the named transaction
							// "UpdateTrans", so both are committed or rolled back together.
							comp.BeginTransaction(transName);
							// This flag is set on the component before Update so that its
							// collections are processed along with it.
							comp.ProcessCollectionsRecursively = true;
							result += VerifyBudgetNumbers(comp);
							if (result.IsSuccess)
							{
								result += comp.Update();
							}

							if (result.IsSuccess)
							{
								comp.CommitTransaction(transName);
							}
							else
							{
								comp.RollBackTransaction(transName);
								// On failure the changes are rolled back before the result
								// description is shown to the user.
								OpenMessageBox(result.Description);
							}

							if (result.IsSuccess)
							{
                                // The success command is queued only after a commit, and it
                                // replaces the accumulated result.
                                result = this.Page.AddCommand(new CmdUpdateRecordSuccess());
							}
						}
						catch (System.Exception exc)
						{
							OpenErrorBox(exc);
							// The exception path uses the unnamed rollback and leaves result at
							// whatever value it held before the throw.
							comp.RollBackTransaction();
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Command executed when next button is clicked
		/// </summary>
		/// <param name="val">incoming prk</param>
		/// <param name="windowClosed">flag for if popup window has closed.</param>
		/// <returns>OK= Success</returns>
		public override Result InfoNextButtonClicked (Object val, Boolean windowClosed)
		{
			Result result = Result.Success;
			// The base navigation runs first. The record is reloaded only when a key was passed
			// and page state names an info-viewer component.
			result = base.InfoNextButtonClicked(val, windowClosed);

			if (val != null && val.ToString().Length > 0)
			{
				string strComponent = GetStateValue ("InfoViewerComponentName") as string;
				if (strComponent != null && strComponent.Length >  0)
				{			
					result = LoadNextTransaction(val);

					if (result.IsSuccess)
					{

						// Each child delegate that has a Bind path receives that property's
						// current value through "LoadPrimaryKey", and the first failing child
						// stops the loop.
						foreach (VisualDelegate d in this.ChildDelegates)
						{
							if (d.Bind != null && d.Bind.Length > 0)
							{
								object bindName = GetComponentProperty (d.Bind);
								result = CallChildApplet(d, "LoadPrimaryKey", bindName);
								if (result.HasFailed)
								{
									break;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Command executed when previous button is clicked
		/// </summary>
		/// <param name="val">incoming prk</param>
		/// <param name="windowClosed">flag for if popup window has closed.</param>
		/// <returns>OK= Success</returns>
		public override Result InfoPreviousButtonClicked (Object val, Boolean windowClosed)
		{
			Result result = Result.Success;
			// Works the same way as InfoNextButtonClicked, including the shared
			// LoadNextTransaction call, so the two must be kept in step.
			result = base.InfoPreviousButtonClicked(val, windowClosed);

			if (val != null && val.ToString().Length > 0)
			{
				string strComponent = GetStateValue ("InfoViewerComponentName") as string;
				if (strComponent != null && strComponent.Length >  0)
				{			
					result = LoadNextTransaction(val);

					if (result.IsSuccess)
					{
						foreach (VisualDelegate d in this.ChildDelegates)
						{
							if (d.Bind != null && d.Bind.Length > 0)
							{
								object bindName = GetComponentProperty (d.Bind);
								result = CallChildApplet(d, "LoadPrimaryKey", bindName);
								if (result.HasFailed)
								{
									break;
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the next transaction on a next/previous button click.
		/// </summary>
		/// <param name="val">Object containing the new transactions transaction number</param>
		/// <returns>Result object</returns>
		public Result LoadNextTransaction(Object val)
		{
			Result result = Result.Success;
			// When the new ID fails to load, the view is not rebuilt and the failure result is
			// returned unchanged.
			result = SetViewForID(val);
			if (result.IsSuccess)
			{
				try
				{
					string pageUrl = GetPageUrl();
					CmdSwapView swapView;
					// Unlike InitialLoad, this path prefixes the swapped control with PagePath;
					// the tab loop that follows mirrors InitialLoad case for case.
					result = this.SwapView ("UCCViewer", this.PagePath + "/" + pageUrl + ".ascx", out swapView);

					//Build up the swap view
					TabPane tabControl = (TabPane)swapView.Content.FindControl("tpTRInfoViewer");

					foreach (TabPage tabPage in tabControl.Controls)
					{
						if (tabPage.Moniker == this.VContext.Moniker.MonikerName)
						{
							tabPage.AppletId = this.VContext.InstanceId;
							
							switch (tabPage.Method)
							{
								case "SwapTab_Information":
									result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_Information.ascx");
									result += CheckReopenPO();
									break;
								case "SwapTab_Comments":
									result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_Comments.ascx");
									break;
								case "SwapTab_AssociatedInformation":
									result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_AssociatedInformation.ascx");
									break;
								case "SwapTab_VendorInformation":
									result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_VendorInformation.ascx");
									break;
								case "SwapTab_PartsUsed":
									result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_PartsUsed.ascx");
									break;
								case "SwapTab_PartsDisassembled":
									result = tabPage.LoadContent (this.PagePath + "/" + pageUrl + "_PartsDisassembled.ascx");
									break;
								case "SwapTab_Serialized":
									result = tabPage.LoadContent (this.PagePath + "/Serialized_TransactionViewer.ascx");
									result += LoadTrackedParts();
									break;
								case "SwapTab_LotTracked":
									result = tabPage.LoadContent (this.PagePath + "/Lottracked_TransactionViewer.ascx");
									result += LoadTrackedParts();
									break;
							}
							if (result.IsSuccess)
							{
								result = this.ToWindowObjects (tabPage.Content);
							}
							if (result.HasFailed)
							{
								break;
							}
						}
					}
			
					string strTransType = GetStateValue("TransactionType") as string;
					if (strTransType == TransactionTypes.Assembly || strTransType == TransactionTypes.Disassembly)
					{
						// The grid is looked up by its decorated name; when the control is not on
						// the page in this request, its state is taken from the posted control
						// value instead.
						string gdAssemblyName = this.GetDecoratedName("gdStockInformation");
						Grid gd = this.FindControl(gdAssemblyName) as Grid;
						GridState gridState = null;
						if (gd == null)
						{
							gridState = GetControlValue(gdAssemblyName) as GridState;
						}
						else
						{
							gridState = gd.State;
						}

						int transNo = int.Parse (this.GetStateValue("TransactionNumber").ToString());
						result = LoadAssemblyInfoGrid(gridState, transNo, strTransType);
					}


				
					result += FilterTransactionReports(strTransType);
				}
				catch (Exception ex)
				{
					// Exceptions here become an Error result carrying the exception, instead of
					// opening an error box as InitialLoad does.
					result = new Result(30107, ResultSeverity.Error,"Error in loading the transaction", ex);
				}
			}

			return result;
		}
		
		#region Open Applets

		/// <summary>
		/// Opens the Part InfoViewer Applet
		/// </summary>
		/// <returns>OK</returns>
		public Result OnPartInfoViewer()
		{
			Result result = Result.Success;
			// The key starts at 1, so a missing component opens nothing, and every key of 1 or
			// less is treated as absent.
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			if (comp != null)
			{
				// A StockInformation part key below 2 falls back to Part.PartKey.
				intPK = Converter.CastToInt(comp.GetProperty ("StockInformation.Part.PartKey"));
				if (intPK  < 2)
					intPK = Converter.CastToInt(comp.GetProperty ("Part.PartKey"));
			}
			if (intPK>1)
				result = this.OpenApplet ("Welririx.Inventory.PartCatalogApplet.CatalogInfoViewerApplet", intPK);
			return result;
		}

		/// <summary>
		/// Opens the Stock Area InfoViewer Applet
		/// </summary>
		/// <returns>OK</returns>
		public Result OnStockAreaInfoViewer()
		{
			Result result = Result.Success;
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			// Reads the source area key; OnDestinationAreaInfoViewer opens the same viewer applet
			// with the destination key instead.
			if (comp != null)
				intPK = Converter.CastToInt(comp.GetProperty ("StockArea.StockAreaKey"));

			if (intPK>1)
				result = this.OpenApplet ("Welririx.Inventory.StockAreaSetupApplet.StockAreaInfoViewerApplet", intPK);
			return result;
		}

		/// <summary>
		/// Opens the Destination Area InfoViewer Applet
		/// </summary>
		/// <returns>OK</returns>
		public Result OnDestinationAreaInfoViewer()
		{
			Result result = Result.Success;
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			if (comp != null)
				intPK = Converter.CastToInt(comp.GetProperty ("DestinationArea.StockAreaKey"));

			if (intPK>1)
				result = this.OpenApplet ("Welririx.Inventory.StockAreaSetupApplet.StockAreaInfoViewerApplet", intPK);
			return result;
		}

		/// <summary>
		/// Opens the Work Order InfoViewer Applet
		/// </summary>
		/// <returns>OK</returns>
		public Result OnWorkOrderInfoViewer()
		{
			Result result = Result.Success;
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			// The work order number is used directly as the key passed to the work order viewer.
			if (comp != null)
				intPK = Converter.CastToInt(comp.GetProperty ("WorkOrder.WorkOrderNumber"));

			if (intPK>1)
				result = this.OpenApplet ("Welririx.WorkManagement.WorkOrderViewerApplet", intPK);
			return result;
		}
		
		/// <summary>
		/// Opens the Group Project InfoViewer Applet
		/// </summary>
		/// <returns>OK</returns>
		public Result OnGroupProjectInfoViewer()
		{
			Result result = Result.Success;
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			if (comp != null)
				intPK = Converter.CastToInt(comp.GetProperty ("GroupProject.GroupProjectKey"));

			if (intPK>1)
				result = this.OpenApplet ("Welririx.WorkManagement.GroupProjectViewerApplet", intPK);
			return result;
		}
		
		/// <summary>
		/// Opens the ServiceRequestNumber from the Adjustment Dialog.
		/// </summary>
		/// <returns>Returns the Result</returns>
		public Result OnServiceRequestInfoViewer()
		{
			Result result = Result.Success;
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			// The service request number is cast to int and passed as the viewer key; a value of 1
			// or less opens nothing.
			if (comp != null)
				intPK = Converter.CastToInt(comp.GetProperty ("ServiceRequestNumber.ServiceRequestNumber"));

			if (intPK>1)
				result = this.OpenApplet ("Welririx.CRM.SRInfoViewerChildApplet", intPK);
			return result;
		}

		/// <summary>
		/// Opens the Reserved Transaction Info Viewer Applet for the Reserved Transaction
		/// </summary>
		/// <returns>Returns the Result</returns>
		public Result OnReserveTransactionInfoViewer()
		{
			Result result = Result.Success;
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			if (comp != null)
			{
				// When the bound component is "IssueTransaction", the reserved transaction number
				// is followed; any other binding follows FromTransactionNumber.
				if(controlKey.Equals("IssueTransaction"))
					intPK = Converter.CastToInt(comp.GetProperty ("ReservedTransactionNumber.TransactionNumber"));
				else
					intPK = Converter.CastToInt(comp.GetProperty ("FromTransactionNumber.TransactionNumber"));
			}

			if (intPK>1)
				result = this.CallChildApplet ("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, intPK);
			
			return result;
		}

		/// <summary>
		/// Opens the Transaction Info Viewer for the Issue Transaction (FromTransactionNumber)
		/// </summary>
		/// <returns>Returns the Result</returns>
		public Result OnIssueTransactionInfoViewer()
		{
			Result result = Result.Success;
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			if (comp != null)
				intPK = Converter.CastToInt(comp.GetProperty ("FromTransactionNumber.TransactionNumber"));

			if (intPK>1)
				result = this.CallChildApplet ("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, intPK);

			return result;
		}


		/// <summary>
		/// Opens the Reverse Transaction Info Viewer Applet
		/// </summary>
		/// <returns>Returns the Result</returns>
		public Result OnReverseTransactionInfoViewer()
		{
			Result result = Result.Success;
			int intPK = 1;

			string controlKey = GetStateValue("PageBind").ToString();
			IComponent comp = CompList.GetByID(controlKey);

			// Follows the reverse transaction link, using the same key rules and child-applet call
			// as the other transaction links.
			if (comp != null)
				intPK = Converter.CastToInt(comp.GetProperty ("ReverseTransactionNumber.TransactionNumber"));

			if (intPK>1)
				result = this.CallChildApplet ("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, intPK);

			return result;

		}

		#endregion


		#region Data Load
		/// <summary>
		/// This method populates the Transaction Listing data into the Local Listing Variable
		/// </summary>
		/// <returns></returns>
		private Result LoadTransactionListing()
		{
			Result result = Result.Success;
			try
			{
				// The listing is cleared before it is keyed and loaded, so no fields from an
				// earlier load remain when LoadByKey runs.
				ITransactionListing transactionListing = (ITransactionListing)this.CompList.GetByID (m_TRANSACTIONLISTING);
				if (transactionListing != null)
				{
					result = transactionListing.Clear();
					if (result.IsSuccess)
					{
                        // The state value is unboxed straight to int here, so it must be stored as
                        // a boxed int and not as a string.
                        transactionListing.TransactionNumber = (int)this.GetStateValue("TransactionNumber");
                        result = transactionListing.LoadByKey();
					}
				}
			}
			catch (System.Exception exc)
			{
				OpenErrorBox(exc);
			}

			return result;
		}

		/// <summary>
        /// For Assembly or Disassembly Transaction, load the parts on IssueFromArea or ReceiveToAre grid
		/// </summary>
		/// <param name="gs">GridState for gdStockInformation</param>
		/// <param name="TransactionNumber">Current TRX No</param>
		/// <param name="TransactionType">Current TRX Type</param>
		public Result LoadAssemblyInfoGrid(GridState gs, int TransactionNumber, string TransactionType)
		{
			Result result = Result.Success;
			DataSet partsRs = null;
			DataTable dt = new DataTable();

			string sqlString = null;
			// Assembly totals the negative lot quantities (parts consumed) and negates the total,
			// so it shows positive. For example, rows of -2 and -3 on one STKKEY give SUM -5 and
			// QtySpecified 5. Disassembly totals the positive rows as they are.
			if (TransactionType == TransactionTypes.Assembly)
			{
				sqlString = "SELECT (-SUM(a.QTY)) AS QtySpecified, MAX(c.STKLOC) AS StockLocation, MAX(d.PRTNO) AS PartNumber, b.STKKEY AS StkKey, MAX(e.LOTNO) AS LotNo, MAX(e.SERNO) AS SerNo, ' ' AS SerLotNo ";
			}
			
			if (TransactionType == TransactionTypes.Disassembly)
			{
				sqlString = "SELECT SUM(a.QTY) AS QtySpecified, MAX(c.STKLOC) AS StockLocation, MAX(d.PRTNO) AS PartNumber, b.STKKEY AS StkKey, MAX(e.LOTNO) AS LotNo, MAX(e.SERNO) AS SerNo, ' ' AS SerLotNo ";
			}

			// Joins lot transactions to stock, catalog, location and lot so that each row carries
			// a part number, location and lot/serial; the results are grouped per stock key.
			sqlString = sqlString + "FROM Inventory.PRTLTTN a INNER JOIN ";
			sqlString = sqlString + "Inventory.PRTSTK b ON a.STKKEY = b.STKKEY INNER JOIN ";
			sqlString = sqlString + "Inventory.PRTCAT d ON b.PRTKEY = d.PRTKEY INNER JOIN ";
			sqlString = sqlString + "Inventory.PRTLOC c ON b.STKLOCKEY = c.STKLOCKEY INNER JOIN ";
			sqlString = sqlString + "Inventory.PRTLOT e ON a.STKLOTKEY = e.STKLOTKEY ";
			
			if (TransactionType == TransactionTypes.Assembly)
			{
				sqlString = sqlString + "WHERE (a.TRNNO = "  + TransactionNumber + ") AND (a.QTY < 0) " + "GROUP BY b.STKKEY";
			}
			if (TransactionType == TransactionTypes.Disassembly)
			{
				sqlString = sqlString + "WHERE (a.TRNNO = "  + TransactionNumber + ") AND (a.QTY > 0) " + "GROUP BY b.STKKEY";
			}
			

			// If the query fails, dt stays the empty table created above, so the grid receives no
			// rows.
			result = DataServices.ExecSQL (CurrentUser.GetProvider(), sqlString, null, out partsRs);
			if (result.IsSuccess)
			{
				dt = partsRs.Tables[0];
			}
			
			foreach (DataColumn dc in dt.Columns)
			{
				// Column names are matched case-insensitively, and each caption is set to the
				// mixed-case form.
				switch(dc.ColumnName.ToUpper())
				{
					case "QTYSPECIFIED":
						dc.Caption = "QtySpecified";
						break;

					case "STOCKLOCATION":
						dc.Caption = "StockLocation";
						break;

					case "PARTNUMBER":
						dc.Caption = "PartNumber";
						break;

					case "LOTNO":
						dc.Caption = "LotNo";
						break;

					case "SERNO":
						dc.Caption = "SerNo";
						break;
						 
					case "STKKEY":
						dc.Caption = "StkKey";
						break;

					case "SERLOTNO":
						dc.Caption = "SerLotNo";
						break;

				}
			}
			// The ' ' placeholder column is replaced with the localized "SerialLotTrack" text when
			// a lot or serial number is present. A database null's ToString is empty, so null
			// values count as absent.
			string lotTracked = LoadLocalString("SerialLotTrack");
			foreach(DataRow drRow in dt.Rows)
			{
				object lotNo = drRow["LotNo"];
				object serNo = drRow["SerNo"];

				if ((lotNo != null && lotNo.ToString().Length > 0) || (serNo != null && serNo.ToString().Length > 0))
				{
					drRow["SerLotNo"] = lotTracked;
				}
				else
				{
					drRow["SerLotNo"] = "";
				}
			}

			// The rows are added to the grid state first, and then a refresh pushes them to the
			// grid.
			result += gs.AddData (dt);
			result += gs.Refresh(true);


			return result;

		}
		#endregion

		#region Commands

		/// <summary>
		/// Opens the requisition line item popup.
		/// </summary>
		/// <returns></returns>
		public Result OnRequisitionPopup ()
		{
			// OnRequisitionPopupClosed is registered as the callback that receives the chosen
			// requisition and line item.
			return CallChildApplet("Welririx.Inventory.Transactions.RequisitionLineItemPopupApplet", new EventDelegate (OnRequisitionPopupClosed));
		}

		/// <summary>
		/// The method set the Req and ReqLi to the parent's applet Req and ReqLi ebControls
		/// </summary>
		/// <returns></returns>
		public Result OnRequisitionPopupClosed(params object[] val)
		{
			Result result = Result.Success;
			if (val != null && val.Length > 0)
			{
				// The first value is the requisition key and the second is the line number. Both
				// are written into the edit boxes that UpdateTransaction later reads.
				int reqKEY = Converter.CastToInt(val[0]);
				int reqLi  = Converter.CastToInt(val[1]);

				this.SetControlValueContaining("ebRequisition", reqKEY);
				this.SetControlValueContaining("ebRequisitionLineItem", reqLi);
			}

			return result;
		}
		/// <summary>
		/// close the parent applet's modalview
		/// </summary>
		/// <returns></returns>
		public Result OnPartNotMatchOK()
		{
			Result result = Result.Success;
			// Closes the modal view, passing the save-continuation method name
			// "UpdateTransactionReturnFromPrompt".
			CloseModalView("UpdateTransactionReturnFromPrompt");
			return result;
		}

		/// <summary>
		/// close the modal popup.
		/// </summary>
		/// <returns></returns>
		public Result OnPartNotMatchCancel()
		{
			Result result = Result.Success;
			// Closes the modal view with false.
			CloseModalView(false);					
			return result;
		}

		#endregion Commands


		/// <summary>
		/// Check if the login user have StockArea Access Rights or not.
		/// </summary>
		/// <param name="intSA">stock area key</param>
		/// <returns>true or false</returns>
		public bool HaveStockAreaAccRight(int intSA)
		{
			Result result = Result.Success;

			bool hasAccess = false;
			// The area is loaded by key so its name can form the last part of the access aspect
			// path "Inventory Control" / "Stock Area" / area name.
			IStockArea sa = (IStockArea)NewComponent("Welririx.Inventory.StockArea");
			sa.StockAreaKey = intSA;
			result = sa.LoadByKey();

			List<string> aspects = new List<string>();
			aspects.Add("Inventory Control");
			aspects.Add("Stock Area");
			aspects.Add(sa.StockArea);

			// Access is granted only when the area was found and the user has rights on that full
			// aspect path; otherwise the method returns false.
			if (result.IsSuccess && !result.IsNoDataFound &&  CurrentUser.HasAccess(aspects))
			{
				hasAccess = true;
			}
			return hasAccess;
		}


		/// <summary>
		/// Account for grids for the Serialized and Lot Tracked tabs.
		/// </summary>
		/// <returns></returns>
		public Result LoadTrackedParts()
		{
			Result result = Result.Success;
			EditBox ebPartNumber = (EditBox)FindControl ("ebPartNumber");
			if (ebPartNumber != null)
			{
				//Get Part Number
				string strPartNumber = ebPartNumber.Text;

				//Get info if part is serialized
				IPartCatalog part = (IPartCatalog)NewComponent ("Welririx.Inventory.PartCatalog");
				// The part is looked up by the number currently in ebPartNumber, with IsDeleted
				// set to 0.
				part.IsDeleted = 0;
				part.PartNumber = strPartNumber;
				part.LoadByID();
				bool serialized = part.IsSerialized;
				bool lotTracked = part.IsTrackedByLotNumber;

				// Any serialized part, whether or not it is also lot tracked, fills the Serialized
				// grid. A part that is only lot tracked fills the LotTracked grid, and a part with
				// neither flag fills nothing.
				if ( (serialized && !lotTracked) || (serialized && lotTracked) )
				{
					//This is serialized (Serialized/Both) - access the Serialized tab
					result = LoadSerializedParts();
				}
				else if (!serialized)
				{
					//This is lottracked(Lottracked/None) - access the Lottracked tab
					if (lotTracked)
					{
						result = LoadLotTrackedParts();
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Load the Serialized tab, grdSerialized.
		/// </summary>
		/// <returns></returns>
		private Result LoadSerializedParts ()
		{
			Result result = Result.Success;

			//Get the Grid for serialized
			Grid serializedGrid = (Grid)FindControl("gdSerialized");

			if (serializedGrid != null)
			{

				DataSet serRes = new DataSet ();
				string sqlString = string.Empty;
				
				//create table to populate grids
				DataTable dt = new DataTable();
				int transNo = int.Parse (this.GetStateValue("TransactionNumber").ToString());

				dt.Columns.Add("gcSerialNumber", typeof(string));		//Serial Number
				dt.Columns.Add("gcLotNumber", typeof(string));			//Lot Number
				dt.Columns.Add("gcExpDate", typeof(DateTime));			//Expiry Date

				//Build the query
				sqlString = "SELECT DISTINCT LOT.SERNO, LOT.LOTNO, LOT.EXPDATE";
				sqlString += " FROM INVENTORY.PRTLTTN LOTTRN, INVENTORY.PRTLOT LOT";
				sqlString += " WHERE LOTTRN.STKLOTKEY = LOT.STKLOTKEY";
				sqlString += " AND LOTTRN.TRNNO = " + transNo;
				sqlString += " AND LOT.SERNO IS NOT NULL";

				result = DataServices.ExecSQL(this.CurrentUser.GetProvider(), sqlString, null, out serRes);

				if (result.IsSuccess && !result.IsNoDataFound)
				{
					string serno;
					string lotno;
					DateTime expDate;

					foreach(DataRow dr in serRes.Tables[0].Rows)
					{
						serno = Converter.CastToString(dr["SERNO"].ToString());
						lotno = Converter.CastToString(dr["LOTNO"].ToString());

						// A missing expiry date becomes NullDefault.DateTimeDefault, because the
						// gcExpDate column is typed DateTime.
						expDate = NullDefault.DateTimeDefault;
						if (dr["EXPDATE"].ToString() != "")
							expDate = System.Convert.ToDateTime(dr["EXPDATE"].ToString());

						dt.Rows.Add(new object[] {serno, lotno, expDate});
					}

					serializedGrid.AddData(dt);
				}
			}

			return result;
		}

		/// <summary>
		/// Load the Lottracked tab, grdLotTracked.
		/// </summary>
		/// <returns></returns>
		private Result LoadLotTrackedParts()
		{
			Result result = Result.Success;

			//Get the grid
			Grid lotTrackedGrid = (Grid)FindControl("gdLotTracked");

			if (lotTrackedGrid != null)
			{
				DataSet lotTrackedQuery = new DataSet ();
				string sqlString = string.Empty;
				
				string sourceTransType = GetStateValue("TransactionType") as string;

				//create table to populate grids
				DataTable dt = new DataTable();
				int transNo = int.Parse (this.GetStateValue("TransactionNumber").ToString());

				dt.Columns.Add("gcLotNumber", typeof(string));			//Lot Number
				dt.Columns.Add("gcQtyAvailable", typeof(string));		//Qty Available
				dt.Columns.Add("gcExpDate", typeof(DateTime));			//Expiry Date

				// Quantities are totalled as absolute values per lot and expiry. For Transfer only
				// the positive rows count: rows of -4 and +4 for one lot would total 8 without
				// that filter and 4 with it.
				sqlString = "SELECT LOT.LOTNO, SUM(ABS(LOTTRN.QTY)) QTYAVAIL, LOT.EXPDATE";
				sqlString += " FROM INVENTORY.PRTLTTN LOTTRN, INVENTORY.PRTLOT LOT";
				sqlString += " WHERE LOTTRN.STKLOTKEY = LOT.STKLOTKEY";
				sqlString += " AND LOTTRN.TRNNO = " + transNo;
				sqlString += " AND LOT.LOTNO IS NOT NULL";
				if (sourceTransType == TransactionTypes.Transfer)
				{
					sqlString += " AND LOTTRN.QTY > 0";
				}
				sqlString += " GROUP BY LOT.LOTNO, LOT.EXPDATE";

				result = DataServices.ExecSQL(this.CurrentUser.GetProvider(), sqlString, null, out lotTrackedQuery);

				if (result.IsSuccess && !result.IsNoDataFound)
				{
					string lotno;
					double qtyAvail;
					DateTime expDate;

					foreach(DataRow dr in lotTrackedQuery.Tables[0].Rows)
					{
						lotno = Converter.CastToString(dr["LOTNO"].ToString());
						qtyAvail = Converter.CastToDouble(dr["QTYAVAIL"].ToString());

						expDate = NullDefault.DateTimeDefault;
						if (dr["EXPDATE"].ToString() != "")
							expDate = System.Convert.ToDateTime(dr["EXPDATE"].ToString());

						dt.Rows.Add(new object[] {lotno, qtyAvail, expDate});
					}

					lotTrackedGrid.AddData(dt);
				}
			}

			return result;
		}

		/// <summary>
		/// Opens the serial/lot tracked part contained in this transaction
		/// </summary>
		/// <param name="StkKey">Stock Key of the part to open</param>
		public Result OpenSerialLotPartInfo (object StkKey)
		{
			Result result = Result.Success;

			// The transaction number is parsed before the type check, so it must be valid even
			// when StkKey is not an int.
			int transactionNumber = int.Parse (this.GetStateValue("TransactionNumber").ToString());

			// Only a boxed int key is handled; any other type returns Success and opens nothing.
			if (StkKey is int)
			{
				IStockInformation si = (IStockInformation)NewComponent ("Welririx.Inventory.StockInformation");
				si.StockInformationKey = Welririx.Core.Converter.CastToInt (StkKey);
				result += si.LoadByKey();
			
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					// The popup receives the stock key, the transaction number and the part number
					// of the loaded stock information.
					result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartPopupApplet", null, si.StockInformationKey, transactionNumber, si.Part.PartNumber);
				}
			}
			return result;
		}

		/// <summary>
		/// Copies each budget number's Code onto the component before Update, for every type except
		/// ReturnFromReservation, Assembly, Disassembly and Reservation. A key of 1 or less clears
		/// the code to an empty string. One IBudgetNumber instance is reused for the source and
		/// destination loads, so the destination key overwrites the source key before the second
		/// load.
		/// </summary>
		private Result VerifyBudgetNumbers(IComponent comp)
		{
			Result result = Result.Success;
			string transType = comp.GetProperty("TransType").ToString();
			
			// The type is upper-cased before it is compared with the four excluded constants.
			transType = transType.ToUpper();
			if ((transType != TransactionTypes.ReturnFromReservation) &&
				(transType != TransactionTypes.Assembly) &&
				(transType != TransactionTypes.Disassembly) &&
				(transType != TransactionTypes.Reservation))
			{
				int srcBudgKey  = Converter.CastToInt(comp.GetProperty("SourceBudgetKey.BudgetNumberKey"));
				int dstBudgKey = Converter.CastToInt(comp.GetProperty("DestinationBudgetKey.BudgetNumberKey"));
				IBudgetNumber budgetNumber = NewComponent<IBudgetNumber>();
				if (srcBudgKey > 1)
				{
					budgetNumber.BudgetNumberKey = srcBudgKey;
					result += budgetNumber.LoadByKey();
					if ((result.IsSuccess) && (!result.IsNoDataFound))
					{
						result += comp.SetProperty("SourceBudgetKey.Code", budgetNumber.Code);
					}
				}
				else
				{
					result += comp.SetProperty("SourceBudgetKey.Code", "");
				}
				if (dstBudgKey > 1)
				{
					budgetNumber.BudgetNumberKey = dstBudgKey;
					result += budgetNumber.LoadByKey();
					if ((result.IsSuccess) && (!result.IsNoDataFound))
					{
						result += comp.SetProperty("DestinationBudgetKey.Code", budgetNumber.Code);
					}
				}
				else
				{
					result += comp.SetProperty("DestinationBudgetKey.Code", "");
				}
			}
			return result;
		}
	}
}
