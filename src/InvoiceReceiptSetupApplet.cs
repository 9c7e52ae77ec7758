using System;

using Welririx.UI.Web.Events;
using Welririx.Core;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// This applet will display input screen to update InvoiceReceipt
	/// To execute this applet, the configuration for the component 
	/// should be retrieved and created. A view should be created for its out of the box
	/// features to work.
	/// </summary>

	public class InvoiceReceiptSetupApplet : Welririx.UI.Web.ChildVisualApplet
	{
		// member variables
		const String m_InvoiceReceipt = "InvoiceReceipt";

		/// <summary>
		/// Contructor
		/// </summary>
		public InvoiceReceiptSetupApplet() {}

		#region GetImplementation
		protected override string PageUrl 
		{
			get
			{
				return base.PagePath + @"/StockInvoice/InvoiceReceiptSetup.aspx";
			}
		}

		#endregion

		#region Default values
		/// <summary>
		/// Clear existing values and set default values of the user interface state 
		/// Must be called before the Applet becomes the active view of the page
		/// </summary>
		protected override Result SetDefaultValues ()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues ();

			if (result.IsSuccess)
			{
				// initialize component
				CompList.Clear();		

				IInvoiceReceipt invoiceReceipt = (IInvoiceReceipt)NewComponent("Welririx.Inventory.InvoiceReceipt"); 

				// add InvoiceReceipt into complist
				CompList.Add(invoiceReceipt, m_InvoiceReceipt); 				
			}

			return result;
		}

		#endregion
		#region Called for the Editing
		/// <summary>
		/// Setting of the view page. This method must be called before 
		/// the invocation of any Stay methods of the base applet
		/// </summary>
		/// <returns>result of the Applet InitView operation</returns>
		public override Result InitView (object key)
		{
			Result result = Result.Success;

			// Only an int key loads an existing record. Any other key opens the window on the
			// empty component from SetDefaultValues.
			if (key is int)
			{
				// This relies on SetDefaultValues having registered the component under
				// m_InvoiceReceipt.
				IInvoiceReceipt invoiceReceipt = (IInvoiceReceipt)CompList.GetByID(m_InvoiceReceipt);
 				invoiceReceipt.InvoiceReceiptKey= (int)key;
				result = invoiceReceipt.LoadByKey();
			}
			
			// The window opens whatever the load returned. The load result is combined into the
			// returned result.
			result += OpenModalWindow(PageUrl, 300, 436, "Part Receipt");
		
			return result;
		}
		#endregion

		
		#region Overriden Initial Load
		/// <summary>
		/// this operation loads the initial data of the page
		/// </summary>
		protected override Result InitialLoad()
		{
			return base.InitialLoad();
		}

		#endregion
 
		#region UpdateInvoiceReceipt
		/// <summary>
		/// Save changes
		/// </summary>
		public Result UpdateInvoiceReceipt()
		{
			Result result = Result.Success; 

			IInvoiceReceipt invoiceReceipt = (IInvoiceReceipt)CompList.GetByID(m_InvoiceReceipt);

			if (invoiceReceipt != null && ValidatePageControls())
			{
				// Update runs only after page validation. The modal closes only on a successful
				// update, so a failed update keeps the window open with its values.
				result = invoiceReceipt.Update();
				if (result.IsSuccess)
				{
					result = CloseModalView();
				}
			}

			return result;
		}
		#endregion

	}
}
