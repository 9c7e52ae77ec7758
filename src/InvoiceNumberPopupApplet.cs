using System;

using Welririx.UI.Web.State;
using Welririx.Core.Data;
using Welririx.Core;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// This applet will display the results for a search on component that uses 
	/// simple search This applet inherits the SearchApplet class 
	/// to apply some standard behavior.
	/// To execute this applet, the configuration for the component 
	/// should be retrieved and created. A view should be created for its out of the box
	/// features to work.
	/// </summary>

	public class InvoiceNumberPopupApplet : Welririx.Search.SearchApplet
	{
		#region Member Variables
		
		private System.String m_InvoiceNumber = String.Empty;
		private System.String m_Vendor = String.Empty;

		#endregion

		#region Constructor

		/// <summary>
		/// This applet is used as Invoice Number Popup
		/// </summary>
		public InvoiceNumberPopupApplet() {}

		#endregion

		#region Init Views

		/// <summary>
		/// Called when this applet is activated.
		/// </summary>
		/// <returns>Result</returns>
		public override Result InitView()
		{
			return base.InitView(true, false, base.PagePath + @"/StockInvoice/InvoiceNumberPopup.ascx");
		}		

		/// <summary>
		/// Called when this applet is activated.
		/// </summary>
		/// <returns>Result</returns>
		public Result InitView(String sInvoice, String sVendor)
		{
			Result result = Result.Success;

			// The values are stored before InitView so that InitialLoad can prefill the boxes and
			// build the filter from them.
			m_InvoiceNumber = sInvoice;
			m_Vendor = sVendor;

			result = InitView();
		
			return result;
		}

		#endregion

		#region InitialLoad

		/// <summary>
		/// the InitialLoad method is called before the PerformSearch method
		/// Use it for modifying the search behavior
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			
			DBOperativeCollection opList = new DBOperativeCollection();

			result = base.InitialLoad();

			// These are full rendered control IDs. If the container or control is renamed,
			// FindControl returns null and that filter is silently skipped.
			Welririx.UI.Web.Controls.EditBox ebInvoice = (Welririx.UI.Web.Controls.EditBox)FindControl(@"_ctl0_SearchEdit_ebInvoiceNumber");

			// Each filter is added only when its value is non-empty. With both values empty, the
			// search runs with an empty operative list.
			if (ebInvoice != null && m_InvoiceNumber != String.Empty)
			{
				ebInvoice.Text = m_InvoiceNumber;

				opList.Add(new IDOperativeByCommonID(@"Inventory", @"InvoiceCost.InvoiceNumber", ComparisonOperator.EqualTo, m_InvoiceNumber));
			}

			ebInvoice = (Welririx.UI.Web.Controls.EditBox)FindControl(@"_ctl0_SearchEdit_ebVendor");

			if (ebInvoice != null && m_Vendor != String.Empty)
			{
				ebInvoice.Text = m_Vendor;

				// The vendor code must match exactly.
				opList.Add(new IDOperativeByCommonID(@"Inventory", @"InvoiceCost.Vendor.Code", ComparisonOperator.EqualTo, m_Vendor));
			}

			// The search result is not folded into the returned result.
			PerformSearch(opList,false);

			return result;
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

			// These values are kept in state so they outlive the request that opened the popup.
			SaveStateValue("SV_INVOICE_NUMBER", m_InvoiceNumber);
			SaveStateValue("SV_VENDOR", m_Vendor);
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

			m_InvoiceNumber = (String)GetStateValue("SV_INVOICE_NUMBER");
			m_Vendor = (String)GetStateValue("SV_VENDOR");

			return result;
		}

		/// <summary>
		/// Clears the UI state of the record that was stored in the State Server.
		/// Should be call when exiting the Applet
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();

			ClearStateValue("SV_INVOICE_NUMBER");
			ClearStateValue("SV_VENDOR");
		}

		#endregion


		#region OnSelect 

		/// <summary>
		/// Return selected invoice number,
		/// then close selection page.
		/// </summary>
		/// <returns>Result</returns>
		public Result OnSelect()
		{
			Result result = Result.Success;

			System.String selectedInvoiceNumber = String.Empty;
			
			
			Welririx.UI.Web.Controls.GridState gs = (Welririx.UI.Web.Controls.GridState)GetControlValContaining("gdSearch");

			if (gs != null && gs.SelectedRows.Count > 0)
			{
				// Only the first selected row is used. With no selection, an empty string is
				// returned to the caller.
				selectedInvoiceNumber = (System.String)gs.SelectedRows[0].Cells.GetByInternalColumnID(@"InvoiceNumber").Value;
			}
			
			// close selection page
			CloseModalView(false, selectedInvoiceNumber);

			return result;
		}
		
		#endregion

	}
}
