using System;

using Welririx.UI.Web.Events;
using Welririx.Core;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// This applet is used to enter an invoice cost and the part receipts it covers.
	/// To execute this applet, the configuration for the component 
	/// should be retrieved and created. A view should be created for its out of the box
	/// features to work.
	/// </summary>

	public class InvoiceCostSetupApplet : Welririx.UI.Web.ChildVisualApplet
	{
		// member variables
		#region MemberVariables
		const String m_InvoiceCost = "InvoiceCost";

		/// <summary>
		/// This Hashtable is used to store InvoiceReceipt objects, which belong to this InvoiceCost
		/// The Hashtable is used to facilitate removing of InvoiceReceipt objects from 
		/// the InvoicReceipt collection in InvoiceCost
		/// </summary>
		System.Collections.Hashtable m_List = null;

		#endregion

		/// <summary>
		/// Contructor
		/// </summary>
		public InvoiceCostSetupApplet() {}

		#region GetImplementation
		protected override string PageUrl 
		{
			get
			{
				return base.PagePath + @"/StockInvoice/InvoiceCostSetup.aspx";
			}
		}

		#endregion

		#region State Management

		/// <summary>
		/// This method captures the user interface setting of the Applet and 
		/// stores it in the State Server.  Should be call when de-activating the Applet
		/// </summary>
 		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();

			// m_List is kept in state so the receipts already chosen, and the keys used to remove
			// them, survive between requests.
			SaveStateValue("SV_LIST", m_List);
		}

		/// <summary>
		/// This method retrieves the Applet user interface state values. 
		/// Should be call when activating the Applet
		/// </summary>
		/// <returns> Result Applet RetrieveStateSettings operation </returns>
		protected override Result RetrieveStateSettings()
		{
			Result result = Result.Success;

			result = base.RetrieveStateSettings();

			m_List = (System.Collections.Hashtable)GetStateValue( "SV_LIST");

			return result;
		}

		/// <summary>
		/// Clears the UI state of the record that was stored in the State Server.
		/// Should be call when exiting the Applet
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();

			ClearStateValue("SV_LIST");
		}

		/// <summary>
		/// Clear existing values and set default values of the user interface state 
		/// Must be called before the Applet becomes the active view of the page
		/// </summary>
		protected override Result SetDefaultValues ()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues ();

			// CompList and m_List are reset together, so a new InvoiceCost starts with an empty
			// receipt collection and an empty key table.
			if (result.IsSuccess)
			{
				// initialize transaction state variables
				m_List = new System.Collections.Hashtable();

				// initialize component
				CompList.Clear();		

				// Every handler finds this component by the m_InvoiceCost ID.
				IInvoiceCost invoiceCost = (IInvoiceCost)NewComponent("Welririx.Inventory.InvoiceCost"); 

				// add InvoiceCost into complist
				CompList.Add(invoiceCost, m_InvoiceCost); 				
			}

			return result;
		}

		#endregion

		#region View Methods

		/// <summary>
		/// Setting of the view page. This method must be called before 
		/// the invocation of any Stay methods of the base applet
		/// </summary>
		/// <returns>result of the Applet InitView operation</returns>
		public override Result InitView ()
		{
			return base.SetViewPage(PageUrl);
		}

		#endregion	
	
		#region Overriden Initial Load
		/// <summary>
		/// this operation shows the invoice number on the summary page
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result = base.InitialLoad();
											
			if (Page.ViewPage.Contains(@"InvoiceCostSummary"))
			{
				Welririx.UI.Web.Controls.Label lbl = (Welririx.UI.Web.Controls.Label)FindControl("lblInvoice");
				IInvoiceCost invoice = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);

				if (lbl != null && invoice != null)
				{
					lbl.Text = invoice.InvoiceNumber;
				}
			}

			return result;
		}

		#endregion

		#region RestartProcess

		/// <summary>
		/// This method removes the data from the controls
		/// and resets the applet properties. More frequently used 
		/// in popup forms which do not have close button on 
		/// the title bar.
		/// </summary>
		
		public Result RestartProcess()
		{
			Result result = Result.Success;
			try
			{
				// Defaults are reset before InitView, which only sets the page. An exception opens
				// the error box and returns the result as it stood at that point.
				result = SetDefaultValues();

				if (result.IsSuccess)
				{
					result += InitView();
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		#endregion
		
		#region Show Invoice Receipt screen

		/// <summary>
		/// Called to find popup of receipts
		/// </summary>
		public Result OnInvoiceReceiptPopup()
		{
			Result result = Result.Success;			
			int vendorKey = 1;

			IInvoiceCost invoiceCost = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);

			if (invoiceCost != null)
			{
				// Receipts are searched by vendor key, so a vendor code must be entered and must
				// load before the popup opens.
				if (invoiceCost.Vendor.Code != @"") 
				{

					result = invoiceCost.Vendor.LoadByID();

					// A vendor that is not found is reported as invalid even when the load itself
					// reports success.
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						vendorKey = invoiceCost.Vendor.VendorKey;

						result = CallChildApplet("Welririx.Inventory.Transactions.InvoiceReceiptPopupApplet", new EventDelegate(OnInvoiceReceiptPopupClosed), vendorKey);
					}
					else
					{
						String val = "InvalidVendor";

						LoadLocalString (ref val, val);

						SetValidationMessage(@"ebVendor", val);
					}
				}
				else
				{
					string str = @"VendorRequired";
					LoadLocalString(ref str, str);

					result = OpenMessageBox(str);
				}
			}

			return result;
		}
		#endregion

		#region OnInvoiceReceiptPopupClosed
		/// <summary>
		/// Adds the receipts selected in the popup to the invoice cost
		/// </summary>
		public Result OnInvoiceReceiptPopupClosed(params object[] val)
		{
			Result result = Result.Success;
			
			// The popup returns the GridState of its search grid. Cells are read by column ID, so
			// those IDs must match the popup's grid.
			if (val != null && val.Length > 0 && val[0] is Welririx.UI.Web.Controls.GridState)
			{
				Welririx.UI.Web.Controls.GridState gs = ((Welririx.UI.Web.Controls.GridState)val[0]);
				
				if (gs.SelectedRows.Count > 0)
				{
					// One PartCatalog instance is reused for every row. PartNumber and IsDeleted
					// are reset before each LoadByID.
					IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
					IInvoiceCost invoice = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);

					if (invoice != null && part != null)
					{
						System.Int32 key = 0;
						IInvoiceReceipt invoiceReceipt;
						foreach (Welririx.UI.Web.Controls.GridState.GridRow row in gs.SelectedRows)
						{
							// The receipt transaction number is the key in m_List.
							// BindDeletedGridRows uses the same key to find the receipt to remove.
							key = Welririx.Core.Converter.CastToInt(row.Cells["ReceiptTransaction.TransactionNumber"].Value);

							// Receipts already on this invoice are skipped, so selecting the same
							// receipt again adds no duplicate.
							if (!m_List.Contains(key))
							{
								invoiceReceipt = (IInvoiceReceipt)NewComponent("Welririx.Inventory.InvoiceReceipt");

								part.PartNumber = Welririx.Core.Converter.CastToString(row.Cells["ReceiptTransaction.Part.PartNumber"].Value);
								part.IsDeleted = 0;

								Result partResult = part.LoadByID();
								result += partResult;

								// A row whose part is not found is not added. Its lookup result is
								// still folded into the returned result.
								if (partResult.IsSuccess && !partResult.IsNoDataFound)
								{
									invoiceReceipt.Part.PartKey = part.PartKey;
									result += invoiceReceipt.Part.LoadByKey();
									invoiceReceipt.Quantity = Welririx.Core.Converter.CastToDouble(row.Cells["ReceiptTransaction.Quantity"].Value);
									invoiceReceipt.PackingSlipNumber = Welririx.Core.Converter.CastToString(row.Cells["ReceiptTransaction.PackSlipNumber"].Value);
									invoiceReceipt.TransactionNumber.TransactionNumber = key;

									result += invoice.InvoiceReceipt.Add(invoiceReceipt);
									// The key is added after the receipt joins the InvoiceReceipt
									// collection, so the table and the collection list the same
									// receipts.
									m_List.Add(key, invoiceReceipt);
								}
							}
						}
					}

					// The grid refresh and the vendor lock run only if every lookup and Add above
					// succeeded.
					if (result.IsSuccess)
					{
						result += RefreshPartReceipts();
						SetControlOnVendor();
					}
				}				
			}

			return result;
		}

		#endregion

		#region Save InvoiceCost
		/// <summary>
		/// Save changes to database 
		/// </summary>
		public Result SaveInvoiceCost()
		{
			Result result = Result.Success;

			if (ValidatePageControls())
			{
				IInvoiceCost invoiceCost = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);

				if (invoiceCost != null)
				{
					// This is set before Add so the receipt collection is processed together with
					// the invoice cost inside one transaction.
					invoiceCost.ProcessCollectionsRecursively = true;
					result = invoiceCost.BeginTransaction(@"AddInvoiceCost");

					if (result.IsSuccess)
					{
						result = invoiceCost.Add();

						if (result.IsSuccess)
						{
							result = invoiceCost.CommitTransaction(@"AddInvoiceCost");

							if (result.IsSuccess)
							{
								// The summary page is shown only after a successful commit.
								// InitialLoad then fills lblInvoice on that page.
								result = SetViewPage(base.PagePath + @"/StockInvoice/InvoiceCostSummary.aspx");
							}
						}
						else
						{
							// The rollback result is combined with the Add failure before its code
							// is checked.
							result += invoiceCost.RollBackTransaction(@"AddInvoiceCost");
							
							// These two codes become validation messages on the invoice number
							// field. The result is reset to Success so no message box follows. Any
							// other failure is shown in a message box.
							if (result.Code == 1498999)
							{
								String val = "DuplicateInvoice";

								LoadLocalString (ref val, val);

								SetValidationMessage(@"ebInvoiceNumber", val);

								result = Result.Success;
							}
							else if (result.Code == 1498996)
							{
								String val = "NotSameVendor";

								LoadLocalString (ref val, val);

								SetValidationMessage(@"ebInvoiceNumber", val);
								result = Result.Success;
							}
							else
							{
								result = OpenMessageBox(result.Description);
							}
						}
					}
				}
			}
			return result;
		}
		#endregion

		#region Show Invoice Cost InfoViewer

		/// <summary>
		/// Called to find InvoiceCost InfoViewer showing all the InvoiceCost Information
		/// </summary>
		public Result OpenInfoviewer()
		{
			Result result = Result.Success;

			IInvoiceCost invoiceCost = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);

			result += CallChildApplet("Welririx.Inventory.Transactions.InvoiceCostInfoViewerApplet", null, invoiceCost.InvoiceKey);

			return result;
		}
		#endregion

		#region Private Methods

		#region RefreshPartReceipts
		/// <summary>
		/// This method refreshes the grid
		/// </summary>
		private Result RefreshPartReceipts()
		{
			Result result = Result.Success;
			
			Welririx.UI.Web.Controls.GridState gs = (Welririx.UI.Web.Controls.GridState)GetControlValue("gdPartInfo");
			
			if (gs != null)
			{
				gs.Refresh(true);
			}

			return result;

		}
		#endregion

		#region BindDeletedGridRows
		protected override Result BindDeletedGridRows(Welririx.UI.Web.Controls.GridState gs)
		{
			Result result = Result.Success;

			IInvoiceCost invoiceCost = (IInvoiceCost)CompList.GetByID(m_InvoiceCost);
 
			if (gs.ID.Contains("gdPartInfo"))
			{
				// The deleted row's key is the transaction number stored when the receipt was
				// added. The receipt is removed from both the collection and m_List.
				System.Int32 pKey = Welririx.Core.Converter.CastToInt(gs.DeletedKeys[0].ToString());
				IInvoiceReceipt record =  (IInvoiceReceipt) m_List[pKey];
								
				result = invoiceCost.InvoiceReceipt.Remove(record);
				m_List.Remove(pKey);
				
				if (result.IsSuccess)
				{
					result = RefreshPartReceipts();

					SetControlOnVendor();
				}
			}
			else
			{
				result = base.BindDeletedGridRows (gs);
			}
			
			return result;
		}
		#endregion		

		#region SetControlOnVendor

		/// <summary>
		/// Enables the Vendor Code Textbox only while no receipts are selected
		/// </summary>
		private void SetControlOnVendor()
		{
			// The vendor is locked while any receipt is selected, since those receipts were found
			// by that vendor's key.
			if (m_List.Count > 0)
			{
				EnableVendor(false);
			}
			else 
			{
				EnableVendor(true);
			}
		}

		#endregion		

		#region EnableVendor

		/// <summary>
		/// Enables or disable the Vendor Code Textbox
		/// </summary>
		/// <param name="bVal">true to enable the textbox</param>
		private void EnableVendor(bool bVal)
		{
			SetControlAttribute("ebVendor", "enabled", bVal);
		}

		#endregion

		#region OnVendorPopup
		/// <summary>
		/// Go to Popup form for Vendor
		/// </summary>
		public Result OnVendorPopup()
		{	
			Result result = Result.Success;
						
			String val = (string)GetControlValContaining("ebVendor");
			result = CallChildApplet("Welririx.Resources.VendorPopupApplet", new EventDelegate(OnVendorPopupClosed), val);

			return result; 
		}
		#endregion

		#region OnVendorPopupClosed
		/// <summary>
		/// OnVendorPopupClosed
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public Result OnVendorPopupClosed(params object[] parameters)
		{
			Result result = Result.Success;

			if (parameters != null && parameters.Length >0)
			{
				string VendorCode = parameters[0].ToString();

				string name = GetDecoratedName("ebVendor");

				result += SetControlValue(name, VendorCode);
			}

			return result;
		}
		#endregion

		#endregion
	}
}
