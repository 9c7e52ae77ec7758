/*
 * Drives the stock invoice cost viewer page. It keeps a single invoice cost component in CompList
 * under m_InvoiceCost: SetDefaultValues creates it, and InitView loads it from the key passed in.
 * Each tab swap records the current tab and source id. These are saved, restored and cleared with
 * the page state, so LoadCurrentTab can refill the same tab after next/previous navigation or
 * after distribution. Calculate and distribute go through the component, and their message-box
 * callbacks re-enter the same methods. Adding, editing or deleting a part receipt ends by
 * reloading the receipts grid and, except after adding, the cost totals.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Logging;
using Welririx.Core.TextList;
using Welririx.Core.TextList.TextBoxTags;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Web.UI.WebControls;
using System.Web.UI;



namespace Welririx.Inventory.Transactions
{
	// <summary>
	// This class is an Applet class which contains all business logic for InvoiceCostInfoViewerApplet.
	// </summary>
	public class InvoiceCostInfoViewerApplet : Welririx.UI.Web.InfoViewerApplet
	{
		#region Local Data Members Declaration.
		/// <summary>
		/// Key under which every method stores and fetches the invoice cost component in CompList.
		/// </summary>
		private const string m_InvoiceCost = "InvoiceCost";
		#endregion

		#region Protected Members.
		/// <summary>
		/// Id of the tab last swapped in, such as "tpReceipts" or "tpAdditional"; InitialLoad and
		/// LoadCurrentTab use it to decide what to reload.
		/// </summary>
		protected string m_CurrentTabPage;
		/// <summary>
		/// Passed to DistributeInvoiceCost; ReturnFromCheckCostPrompt sets it to true, and nothing
		/// here resets it, so it stays true in the saved state.
		/// </summary>
		protected bool m_Proceed;
		/// <summary>
		/// Source id captured when a tab is swapped in, so LoadCurrentTab can refill that tab
		/// later.
		/// </summary>
		protected string m_SourceId;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public InvoiceCostInfoViewerApplet()
		{
		}
		#endregion

		#region Protected Properties.
		/// <summary>
		/// Gets the web form's url.
		/// </summary>
		protected override string PageUrl
		{
		    get
		    {
		      // InitView opens this page in an 850 by 686 window.
		      return PagePath + "/StockInvoice/InvoiceCostInfoViewer.aspx";
		    }
		}
		#endregion

		/// <summary>
		/// Saves the page state (session variables). Overrides Applet to include other data members.
		/// </summary>
		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();
			// These three keys must match the ones read in RetrieveStateSettings and removed in
			// CleanUpStateSettings.
			SaveStateValue("SV_CURRENT_TAB_PAGE", m_CurrentTabPage);
			SaveStateValue("SV_PROCEED", m_Proceed);
			SaveStateValue("SV_SOURCE_ID", m_SourceId);
		}

		/// <summary>
		/// Restores the page state (session variables). Overrides Applet to include other data members.
		/// </summary>
		/// <returns>The Result Enumerator to indicate whether the function succeeds or not.</returns>
		protected override Result RetrieveStateSettings()
		{
			Result loResult= Result.Success;
			// Only the base result is returned; the local fields are restored whatever it says.
			loResult = base.RetrieveStateSettings();
			m_CurrentTabPage = (string)GetStateValue("SV_CURRENT_TAB_PAGE");
			m_Proceed = (bool)GetStateValue("SV_PROCEED");
			m_SourceId = (string)GetStateValue("SV_SOURCE_ID");
			return loResult;
		}
		/// <summary>
		/// Remove the saved state. Overrides Applet to include other data members.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("SV_CURRENT_TAB_PAGE");
			ClearStateValue("SV_PROCEED");
			ClearStateValue("SV_SOURCE_ID");
		}

		#region Local Methods
		/// <summary>
		/// Sets the default values of local data members. Overrides Applet to include other default data members.
		/// </summary>
		/// <returns>Result Enumerator that indicate whether the function succeeds or not.</returns>
		protected override Result SetDefaultValues()
		{
			Result loResult = Result.Success;
			loResult = base.SetDefaultValues();
			if (loResult.IsSuccess)
			{
				// Clearing first leaves the invoice cost component as the only entry in CompList.
				CompList.Clear();
				IInvoiceCost loInvoiceCost;
				// The component is only created here; InitView sets its key and loads it.
				loInvoiceCost = (IInvoiceCost)this.NewComponent("Welririx.Inventory.InvoiceCost");
				CompList.Add(loInvoiceCost, m_InvoiceCost);	
			}
			return loResult;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Initializes the other data members to the current view.
		/// </summary>
		/// <param name="aoKey">The object key</param>
		/// <returns>Result enumerator that indicates if the function succeeds or not.</returns>
		public override Result InitView(object aoKey)
		{
			Result loResult = Result.Success;
			loResult = InitInfoViewer(aoKey, m_InvoiceCost);
			loResult += OpenWindow(PageUrl,850,686);
			IInvoiceCost loInvoiceCost = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);
			// The key is cast to int and assigned before LoadByKey, so the load reads that
			// invoice; each result is combined into loResult with the Result + operator.
			loInvoiceCost.InvoiceKey = Converter.CastToInt(aoKey);
			loResult += loInvoiceCost.LoadByKey();
			return loResult;
		}
		#endregion

		/// <summary>
		/// Initializes the application loading.
		/// </summary>
		/// <returns>The Result Structure.</returns>
		protected override Result InitialLoad()
		{
			return base.InitialLoad();
		}
		
		/// <summary>
		/// The id argument is not read; the outcome depends only on the component's distributed
		/// flag and the current tab.
		/// </summary>
		protected override Result InitialLoad(string id)
		{
			Result loResult = Result.Success;
			IInvoiceCost loInvoiceCost = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);
			if (loInvoiceCost != null)
			{
				if (loInvoiceCost.IsDistributed)
				{
					// Once the invoice is distributed, add, edit and delete are switched off on
					// both grids.
					DisableFeatures(false);
				}
				if (m_CurrentTabPage == "tpReceipts")
				{
					// Totals are reloaded only when the receipts tab is the current one.
					loResult = LoadCosts();
				}
			}
			return loResult;
		}

		public override Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			Result loResult = Result.Success;
			loResult = base.InfoNextButtonClicked(val, windowClosed);
			// Refills the tab that was showing before navigation; its result is not merged into
			// loResult.
			LoadCurrentTab();
			return loResult;
		}

		public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			Result loResult = Result.Success;
			loResult = base.InfoPreviousButtonClicked(val, windowClosed);
			LoadCurrentTab();
			return loResult;
		}

		/// <summary>
		/// The four totals start at zero and LoadInvoiceCosts fills them by ref; the total text
		/// boxes change only on success, so after a failure they keep their previous values.
		/// </summary>
		private Result LoadCosts()
		{
			Result loResult = Result.Success;
			IInvoiceCost loInvoiceCost = (IInvoiceCost)this.CompList.GetByID(m_InvoiceCost);
			if (loInvoiceCost != null)
			{
				decimal TotalUnitCost = new decimal(0);
				decimal TotalAdditionalCost = new decimal(0);
				decimal TotalInvoiceCost = new decimal(0);
				decimal TotalCost = new decimal(0);
				loResult = loInvoiceCost.LoadInvoiceCosts(ref TotalUnitCost,ref TotalAdditionalCost, ref TotalInvoiceCost,ref TotalCost);
				if (loResult.IsSuccess)
				{
					SetControlValueContaining("ebTotalUnitCost", TotalUnitCost.ToString());
					SetControlValueContaining("ebTotalAdditionalCost", TotalAdditionalCost.ToString());
					SetControlValueContaining("ebTotalInvoiceCost", TotalInvoiceCost.ToString());
					SetControlValueContaining("ebTotalCost", TotalCost.ToString());
				}
			}
			return loResult;
		}

		#region Tab and Button Actions.
		public Result OnCalculateInvoceCost()
		{
			Result loResult = Result.Success;
			// If any receipt already has a nonzero adjusted additional cost, the user is asked to
			// confirm first; ContinueCalculate then runs Calculate only on "Ok", while this method
			// returns Success at once.
			if (this.ExistingAdditionalCosts())
			{
				string lcMessage = "AdditionalCostsRecalculated";
				lcMessage = LoadLocalString(lcMessage, "");
				OpenMessageBox(lcMessage, new EventDelegate(this.ContinueCalculate), Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.OkCancel);				
			}
			else
			{
				loResult = Calculate();
			}
			return loResult;
		}

		public Result OnDistributeInvoiceCost()
		{
			Result loResult = Result.Success;
			IInvoiceCost loInvoiceCost = (IInvoiceCost)this.CompList.GetByID(m_InvoiceCost);
			if (loInvoiceCost != null)
			{
				// An invoice is distributed only once; if it is already distributed, the
				// "AlreadyDistributed" message is shown instead.
				if (!loInvoiceCost.IsDistributed)
				{
					// m_Proceed is false on the first attempt and true only when this is
					// re-entered from ReturnFromCheckCostPrompt.
					loResult = loInvoiceCost.DistributeInvoiceCost(m_Proceed);
					if (loResult.IsSuccess)
					{
						LoadCurrentTab();
					}
					else if (loResult.Code == 1498998L)
					{
						// For this result code the user gets a Yes/No prompt; the answer goes to
						// ReturnFromCheckCostPrompt, which calls this method again with m_Proceed
						// set to true when the value returned is "Ok".
						string lcMessage = "CheckCosts";
						// The ref overload replaces the resource key in lcMessage with the text to
						// display.
						LoadLocalString(ref lcMessage,lcMessage);
						loResult = OpenMessageBox(lcMessage, new EventDelegate(this.ReturnFromCheckCostPrompt), Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.YesNo);
					}
					else if (loResult.Code == 1498996L)
					{
						// This result code only shows a message. Any other failure code is
						// returned unchanged, with no prompt.
						string loMessage = "NotSameVendor";
						LoadLocalString(ref loMessage,loMessage);
						loResult = OpenMessageBox(loMessage);
					}
				}
				else
				{
					string lcMessage = "AlreadyDistributed";
					LoadLocalString(ref lcMessage,lcMessage);
					loResult = OpenMessageBox(lcMessage);
				}
			}
			return loResult;
		}

		public Result ReturnFromCheckCostPrompt(params object[] val)
		{
			Result loResult = Result.Success;
			if ((val != null) && (val.Length > 0) && ((string)val[0] == "Ok"))
			{
				// Set before re-entering OnDistributeInvoiceCost so the retry passes true to
				// DistributeInvoiceCost.
				this.m_Proceed = true;
				loResult = OnDistributeInvoiceCost();
			}
			return loResult;
		}

		public Result DummySwap(params object[] key)
		{
			Result loResult = Result.Success;
			return loResult;
		}

		public Result Swap_Receipts(params object[] key)
		{
			Result loResult = Result.Success;
			// key[0] is the tab id; storing it together with the source id lets LoadCurrentTab
			// rebuild this tab. The other two Swap methods do the same with their own control.
			m_CurrentTabPage = (string)key[0];
			m_SourceId = this.VContext.SourceID;
			loResult = FillTab(this.VContext.SourceID, (string)key[0],this.PagePath + "/StockInvoice/InfoViewer_PartReceipts.ascx");
			return loResult;
		}

		public Result Swap_Additional(params object[] key)
		{
			Result loResult = Result.Success;
			m_CurrentTabPage = (string)key[0];
			m_SourceId = this.VContext.SourceID;
			loResult = FillTab(this.VContext.SourceID, (string)key[0],this.PagePath + "/StockInvoice/InfoViewer_AdditionalCosts.ascx");
			return loResult;
		}

		public Result Swap_Comments(params object[] key)
		{
			Result loResult = Result.Success;
			m_CurrentTabPage = (string)key[0];
			m_SourceId = this.VContext.SourceID;
			loResult = FillTab(this.VContext.SourceID, (string)key[0],this.PagePath + "/StockInvoice/InfoViewer_Comments.ascx");
			return loResult;
		}

		#endregion

		#region PartReceipt Section.

		public Result OnAddPartReceipts()
		{
			Result loResult = Result.Success;
			IInvoiceCost loInvoiceCost = (IInvoiceCost)this.CompList.GetByID(m_InvoiceCost);
			// The invoice's vendor key is passed to the receipt popup; the selected rows come back
			// through OnReturnFromAddPartReceipts.
			int lnVendorKey = loInvoiceCost.Vendor.VendorKey;
			loResult = CallChildApplet("Welririx.Inventory.Transactions.InvoiceReceiptPopupApplet", new EventDelegate(this.OnReturnFromAddPartReceipts), lnVendorKey);
			return loResult;
		}

		public Result OnReturnFromAddPartReceipts(params object[] val)
		{
			Result loResult = Result.Success;
			// Only a GridState return value with at least one selected row adds anything.
			if ((val != null) && (val.Length > 0) && (val[0] is GridState))
			{
				GridState ReturnValues = (GridState)val[0];
				if (ReturnValues.SelectedRows.Count > 0)
				{
					// One part catalog component is reused for every row: each row's part number
					// is set and LoadByID resolves the PartKey.
					IPartCatalog loPartCatalog = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
					IInvoiceCost loInvoiceCost = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);
					if (loInvoiceCost != null && loPartCatalog != null)
					{
						foreach (Welririx.UI.Web.Controls.GridState.GridRow lgRow in ReturnValues.SelectedRows)
						{ 
							// A new receipt component is created for each selected row.
							IInvoiceReceipt loInvoiceReceipt = (IInvoiceReceipt)NewComponent("Welririx.Inventory.InvoiceReceipt"); //Create New One
							loPartCatalog.PartNumber = Converter.CastToString(lgRow.Cells["ReceiptTransaction.Part.PartNumber"].Value);
							loPartCatalog.IsDeleted = Convert.ToInt16(0);
							Result loPartResult = loPartCatalog.LoadByID();
							loResult += loPartResult;
							// A row whose part is not found is skipped, but its load result is
							// still combined into loResult.
							if (loPartResult.IsSuccess && !loPartResult.IsNoDataFound)
							{
								loInvoiceReceipt.Part.PartKey = loPartCatalog.PartKey;
								loInvoiceReceipt.Quantity = Converter.CastToDouble(lgRow.Cells["ReceiptTransaction.Quantity"].Value);
								loInvoiceReceipt.PackingSlipNumber = Converter.CastToString(lgRow.Cells["ReceiptTransaction.PackSlipNumber"].Value);
								loInvoiceReceipt.TransactionNumber.TransactionNumber = Converter.CastToInt(lgRow.Cells["ReceiptTransaction.TransactionNumber"].Value);
								// Links the new receipt to the currently loaded invoice.
								loInvoiceReceipt.InvoiceKey.InvoiceKey = loInvoiceCost.InvoiceKey;
								loResult += loInvoiceReceipt.Add();
							}
						}
					}
					// The grid is refreshed only if every combined result succeeded.
					if (loResult.IsSuccess)
					{
						loResult = RefreshPartReceipts();
					}
				}
			}
			return loResult;
		}

		public Result OnEditPartReceipts(params object[] key)
		{
			Result loResult = Result.Success;
			// key[0] must be a boxed int receipt key, because it is unboxed directly.
			int Key= (int)key[0];
			loResult = CallChildApplet("Welririx.Inventory.Transactions.InvoiceReceiptSetupApplet", new EventDelegate(this.ReturnFromEditPartReceipts), Key);
			return loResult;
		}

		public Result ReturnFromEditPartReceipts(params object[] val)
		{
			Result loResult = Result.Success;
			// Runs whatever the edit popup returns, reloading both the grid and the totals.
			loResult = RefreshPartReceipts();
			loResult += LoadCosts();
			return loResult;
		}

		public Result OnDeletePartReceipts()
		{
			Result loResult = Result.Success;
			IInvoiceCost loInvoiceCost = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);
			if (loInvoiceCost != null)
			{
				GridState gsDetail = (GridState)GetControlValContaining("gdPartReceipts");
				if (gsDetail != null)
				{
					IInvoiceReceipt loInvoiceReceipt = (IInvoiceReceipt)NewComponent("Welririx.Inventory.InvoiceReceipt");
					if (loInvoiceReceipt != null)
					{
						// Uses only the first key in the grid's DeletedKeys list.
						loInvoiceReceipt.InvoiceReceiptKey = Converter.CastToInt(gsDetail.DeletedKeys[0]);
						loResult = loInvoiceReceipt.LoadByKey();
						// Delete runs only if the load found the receipt row.
						if (loResult.IsSuccess && !loResult.IsNoDataFound)
						{
							loResult += loInvoiceReceipt.Delete();
						}
						if (loResult.IsSuccess)
						{
							loResult += RefreshPartReceipts();
							loResult += LoadCosts();
						}
					}
				}
			}
			return loResult;
		}

		/// <summary>
		/// Reloads the component before refreshing the grid, so the grid shows the stored receipts.
		/// </summary>
		private Result RefreshPartReceipts()
		{
			Result loResult = Result.Success;
			IInvoiceCost loInvoiceCost = (IInvoiceCost)this.CompList.GetByID(m_InvoiceCost);
			if (loInvoiceCost != null)
			{
				loResult = loInvoiceCost.Load();
				if (loResult.IsSuccess)
				{
					GridState gsDetail = (GridState)GetControlValContaining("gdPartReceipts");
					if (gsDetail != null)
					{
						loResult += gsDetail.Refresh(true);
					}
				}
			}
			return loResult;
		}
			
		#endregion
		
		#region Local Functions
		
		/// <summary>
		/// For each of the two grids, the live Grid control is used if FindControl finds it;
		/// otherwise the flags are set on its GridState value. bValue true enables add, edit and
		/// delete, and false disables them.
		/// </summary>
		private void DisableFeatures(bool bValue)
		{
			Grid gdDetail = (Grid)FindControl("gdPartReceipts");
			GridState gdState = null;
			if (gdDetail != null)
			{
				gdDetail.CanAdd = bValue;
				gdDetail.CanEdit = bValue;
				gdDetail.CanDelete = bValue;	
			}
			else
			{
				gdState = (GridState)this.GetControlValueContaining("gdPartReceipts");
				if (gdState !=null)
				{
					gdState.CanDelete = bValue;
					gdState.CanAdd  = bValue;
					gdState.CanEdit = bValue;
				}
			}
			gdDetail = (Grid)FindControl("gdAdditionalCosts");
			if (gdDetail != null)
			{
				gdDetail.CanAdd = bValue;
				gdDetail.CanEdit = bValue;
				gdDetail.CanDelete = bValue;
			}
			else
			{
				gdState = (GridState)this.GetControlValueContaining("gdAdditionalCosts");
				if (gdState != null)
				{
					gdState.CanDelete = bValue;
					gdState.CanAdd = bValue;
					gdState.CanEdit = bValue;
				}
			}
		}

		private Result LoadCurrentTab()
		{
			Result loResult = Result.Success;
			// Only the receipts and additional-cost tabs are refilled; any other tab id does
			// nothing. FillTab results are discarded, so this always returns Success.
			if (m_CurrentTabPage == "tpReceipts")
			{
				FillTab(m_SourceId, m_CurrentTabPage,this.PagePath + "/StockInvoice/InfoViewer_PartReceipts.ascx");
			}
			else if (m_CurrentTabPage == "tpAdditional")
			{
				FillTab(m_SourceId, m_CurrentTabPage,this.PagePath + "/StockInvoice/InfoViewer_AdditionalCosts.ascx");
			}
			return loResult;
		}

		public Result ContinueCalculate(params object[] val)
		{
			Result loResult = Result.Success;
			if ((val != null) && (val.Length > 0) && ((string)val[0] == "Ok"))
			{
				loResult = Calculate();
			}
			return loResult;
		}

		public Result Calculate()
		{
			Result loResult = Result.Success;
			IInvoiceCost loInvoiceCost = (IInvoiceCost)this.CompList.GetByID(m_InvoiceCost);
			if (loInvoiceCost != null)
			{
				if (!loInvoiceCost.IsDistributed)
				{
					// The invoice is recalculated first, then the grid and totals are reloaded;
					// all three results are combined.
					loResult = loInvoiceCost.CalculateInvoiceCosts();
					loResult += RefreshPartReceipts();
					loResult += LoadCosts();
				}
				else
				{
					string lcMessage = "AlreadyDistributed";
					lcMessage = LoadLocalString(lcMessage, "");
					loResult = OpenMessageBox(lcMessage);
				}
			}
			return loResult;
		}

		private bool ExistingAdditionalCosts()
		{
			bool lbFlagExist = false;
			IInvoiceCost loInvoiceCost = (IInvoiceCost)this.CompList.GetByID(m_InvoiceCost);
			if (loInvoiceCost != null)
			{
				// Stops at the first receipt with a nonzero adjusted additional cost; an empty
				// receipt collection returns false.
				foreach (IInvoiceReceipt tempReceipt in loInvoiceCost.InvoiceReceipt)
				{
					if (tempReceipt.AdjustedAdditionalCost != 0)
					{
						lbFlagExist = true;
						break;
					}
				}
			}
			return lbFlagExist;
		}
		#endregion

	}
}
