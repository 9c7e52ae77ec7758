/*
 * Searches stock invoice costs. InitView shows the lookup control. PerformSearch merges the where
 * clauses built from the search controls with an optional range on the invoice received date, then
 * runs the base search. Two popup pairs open child applets and write what they return into the
 * invoice number and vendor boxes.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Collections;
using TextBox = System.Web.UI.WebControls.TextBox;


namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Search applet for looking up stock invoice costs.
	/// </summary>
	public class InvoiceCostLookupApplet : SearchApplet
	{
		public InvoiceCostLookupApplet()
		{
		}
		
		public override Result InitView()
		{
			return base.InitView(false,this.PagePath + "/StockInvoice/InvoiceCostLookup.ascx");
		}

		public override Result PerformSearch()
		{
			Result loResult = Result.Success;
			string lcModule = string.Empty;
			string lcCommonId = string.Empty;
			DateTime    ldLowerDate = NullDefault.DateTimeDefault;
			DateTime    ldUpperDate = NullDefault.DateTimeDefault;
			ArrayList laOperatives;
			SqlBuilder loWhere;

			loResult = this.GetSearchWheres(out loWhere, out laOperatives);			

			// Items[0] and Items[1] are the lower and upper date text boxes; each non-empty box is
			// parsed with DateTime.Parse.
			SearchRange srDateRange = (SearchRange)this.GetControlValContaining("srTranDate"); 
			if (((TextBox)srDateRange.Items[0]).Text.Length > 0 ) 
				ldLowerDate = DateTime.Parse(((TextBox)srDateRange.Items[0]).Text);
			if (((TextBox)srDateRange.Items[1]).Text.Length > 0 ) 
				ldUpperDate = DateTime.Parse(((TextBox)srDateRange.Items[1]).Text);
			lcModule = "Inventory";
			lcCommonId = "InvoiceCost.InvoiceReceivedDate";
			// A bound is added only when its box was filled, so filling just the first box adds a
			// single greater-or-equal condition.
			if (ldLowerDate != NullDefault.DateTimeDefault)
				loWhere.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(lcModule, lcCommonId, ComparisonOperator.GreatThanOrEqual, ldLowerDate)); 
			if (ldUpperDate != NullDefault.DateTimeDefault)
				loWhere.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(lcModule, lcCommonId, ComparisonOperator.LessThanOrEqual, ldUpperDate)); 

			loResult += base.PerformSearch(loWhere.WhereOperatives,false);
			return loResult;
		}

		public Result OnInvoiceNumberPopup() 
		{
			Result loResult = Result.Success;

			string lcInvoiceNumber = String.Empty;
			string lcVendor = string.Empty;
			
			lcInvoiceNumber = (string)this.GetControlValueContaining("ebInvoiceNumber");
			lcVendor = (string)this.GetControlValueContaining("ebVendor");

			// The current invoice number and vendor are passed to the popup; its answer comes back
			// through OnInvoiceNumberPopupClosed.
			loResult = CallChildApplet("Welririx.Inventory.Transactions.InvoiceNumberPopupApplet", new EventDelegate(this.OnInvoiceNumberPopupClosed), lcInvoiceNumber,lcVendor );
			return loResult;

		}

		public Result OnInvoiceNumberPopupClosed(params object[] val)
		{
			Result loResult = Result.Success;
			
			if ((val != null)&&(val.Length>0))
			{
				// Only the first returned value is written to the invoice number box.
				SetControlValueContaining("ebInvoiceNumber",(string)val[0]);
			}
			
			return loResult;
		}		

		public Result OnVendorPopup() 
		{
			Result loResult = Result.Success;

			string lcVendor = (string)this.GetControlValContaining("ebVendor");
			loResult = CallChildApplet("Welririx.Resources.VendorPopupApplet", new EventDelegate(this.OnVendorPopupClosed), lcVendor );
			
		
			return loResult;
		}

		public Result OnVendorPopupClosed(params object[] parameters)
		{
			Result loResult = Result.Success;
			
			if ((parameters != null)&&(parameters.Length>0))
			{
				string lcVendor = parameters[0].ToString();	
				// The vendor box is set through its decorated control name rather than with
				// SetControlValueContaining.
				string lcDecoratedName = GetDecoratedName("ebVendor");
				loResult += this.SetControlValue(lcDecoratedName, lcVendor);		

			}
			
			return loResult;
		}
		
	}

	
}
