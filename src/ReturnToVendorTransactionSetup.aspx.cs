/*
 * Code-behind for the "Return To Vendor Transaction" page. It declares protected fields for its
 * controls, which ASP.NET fills from the markup controls with matching IDs. OnInit calls
 * InitializeComponent, which sets the header title and registers an empty Page_Load. No field is
 * read or changed here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.AccessControl.Business;
using Welririx.Core.Business;
using Welririx.Inventory.AggregateTypes;
using Welririx.User.Compatibility;
using Welririx.UI.Web.Controls;
using Welririx.Data.Query;
using Welririx.Units.Aggregates.Interface;
using Welririx.Inventory.Assets.Interface;
using Welririx.Common.Controls.Interface;


namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Summary description for ReturnToVendorTransactionSetup.
	/// </summary>
	public class ReturnToVendorTransactionSetup : Welririx.UI.Web.Controls.Page
	{
        /// <summary>
        /// Each field name must match the ID of a markup control so ASP.NET can assign it.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebTransactionLocation;
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
        protected Welririx.UI.Web.Controls.GroupBox gbAssociated;
        protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		protected Welririx.UI.Web.Controls.EditBox ebLocationName;
		protected Welririx.UI.Web.Controls.EditBox ebReason;
		/// <summary>
		/// RMA number, PO line item and reopen-PO editors are declared together here.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebRMANumber;
		protected Welririx.UI.Web.Controls.EditBox ebPOLineItem;
		protected Welririx.UI.Web.Controls.EditBox ebReopenPO;
        protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;
        protected Welririx.UI.Web.Controls.GroupBox gbComments;
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        

        /// <summary>
        /// Label and container pairs for the source and destination budget numbers.
        /// </summary>
        protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
        protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
        protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
        protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;

        #region "UI Variable Declaration"
		/// <summary>
		/// Stock area editor, declared apart from the other fields.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebStockArea;

		#endregion


		#region "Page Load"
		/// <summary>
		/// Handler attached to Load in InitializeComponent; it has no body.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region "Web Form Designer generated code"
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first, so the title and Load handler are in place before
			// the base OnInit runs.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			base.HeaderTitle = "Return To Vendor Transaction";
			this.Load += new EventHandler(this.Page_Load);

		}
		#endregion
	}
}
