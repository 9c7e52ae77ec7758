using System;

using Welririx.UI.Web.State;
using Welririx.Core.Data;
using Welririx.Core;

namespace Welririx.Inventory.Transactions
{
	/// <remarks>
	/// This applet will display the results for a search on component that uses 
	/// simple search This applet inherits the SearchApplet class 
	/// to apply some standard behavior.
	/// To execute this applet, the configuration for the component 
	/// should be retrieved and created. A view should be created for its out of the box
	/// features to work.	
	/// </remarks>
	public class InvoiceReceiptPopupApplet : Welririx.Search.SearchApplet
	{
		#region Member Variables
		
		protected System.Int32 m_Vendor;
		
		#endregion

		#region Constructor

		public InvoiceReceiptPopupApplet() : base()
		{
		}

		#endregion

		#region State Management
		
		/// <summary>
		/// This method captures the user interface setting of the Applet and 
		/// stores it in the State Server.  Should be call when de-activating the Applet
		/// </summary>
		protected override void SaveStateSettings()
		{
			base.SaveStateSettings ();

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

			// Unboxing needs an Int32 in state. SaveStateSettings always stores one.
			m_Vendor = (System.Int32)GetStateValue("SV_VENDOR");
				
			return result;
		}

		/// <summary>
		/// Clears the UI state of the record that was stored in the State Server.
		/// Should be call when exiting the Applet
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();

			ClearStateValue("SV_VENDOR");
		}
		#endregion

		#region Initial View

		/// <summary>
		/// Called when this applet is activated.
		/// </summary>
		/// <returns>Result</returns>
		public override Result InitView()
		{
			return base.InitView(true, true, base.PagePath + @"/StockInvoice/InvoiceReceiptPopup.ascx");
		}

		/// <summary>
		/// Called when this applet is activated.
		/// </summary>
		/// <returns>Result</returns>
		public override Result InitView(object key)
		{
			Result result = Result.Success;

			// A key that is not an Int32 leaves m_Vendor unchanged, which is 0 on a fresh applet.
			if(key is System.Int32)
			{
				m_Vendor = (System.Int32)key;
			}

			result = base.InitView(true, true, base.PagePath + @"/StockInvoice/InvoiceReceiptPopup.ascx");
		
			return result;
		}

		#endregion
		
		#region PerformSearch

		/// <summary>
		/// Searches the receipts of the vendor which have no unit cost
		/// and are not yet used on an invoice
		/// </summary>
		public override Result PerformSearch()
		{
			DBOperativeCollection opList = new DBOperativeCollection();

			DBOperativeCollection opNotUsedList = new DBOperativeCollection();

			// The search covers receipts of this vendor that have a zero unit cost.
			opList.Add(new IDOperativeByCommonID(@"Inventory", @"ReceiptTransaction.Vendor.VendorKey", ComparisonOperator.EqualTo, m_Vendor));
			opList.Add(new IDOperativeByCommonID(@"Inventory", @"ReceiptTransaction.UnitCost", ComparisonOperator.EqualTo, 0));
			// HasUsedOnInvoice is matched as 'N' or null inside a nested OR group, so receipts
			// that were never flagged also count as unused.
			opNotUsedList.Add(new IDOperativeByCommonID(@"Inventory", @"ReceiptTransaction.HasUsedOnInvoice", ComparisonOperator.EqualTo, 'N'));
			opNotUsedList.Add(new IDOperativeByCommonID(@"Inventory", @"ReceiptTransaction.HasUsedOnInvoice", ComparisonOperator.IsNull, true));
			opList.Add(new IDOpNestCollection(opNotUsedList, Concatinator.Or, Concatinator.None));

			String colName = @"REVTRNNO";
			// On Oracle, the subquery compares UPPER(REVTRNNO) instead of the raw column.
			if (CurrentUser.GetProvider().PlatformVendor == PlatformVendor.Oracle) 
			{
				colName = "UPPER(REVTRNNO)";
			}
			// This subquery is free-form SQL built only from constants. It excludes receipts whose
			// transaction number appears in prttrnrev.
			String reversedSubquery = "(select distinct " + colName + " from INVENTORY.prttrnrev)";
			opList.Add(new IDOperativeByCommonID(@"Inventory", @"ReceiptTransaction.TransactionNumber", ComparisonOperator.NotIn, new IDOpFreeForm(reversedSubquery)));

			return base.PerformSearch(opList, false);
		}
		#endregion

		#region OnSelect 
		/// <summary>
		/// Returns the selected receipts and closes the popup
		/// </summary>
		public Result OnSelect()
		{
			Result result = Result.Success;
			
			Welririx.UI.Web.Controls.GridState gs = GetControlValueContaining("gdSearch") as Welririx.UI.Web.Controls.GridState;

			if (gs != null && gs != null)
			{
				if (gs.SelectedRows.Count > 0)
				{
					// close selection page
					CloseModalView(false, gs);
				}
				else
				{
					// With no row selected, the popup stays open.
					OpenMessageBox(@"Select a row from the grid.");
				}
			}

			return result;
		}
		#endregion
	}
}
