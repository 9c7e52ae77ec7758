using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.AccessControl.Business;
using Welririx.Units.Aggregates;
using Welririx.Units.Aggregates.Interface;
using Welririx.Common.Controls.Interface;
using Welririx.Inventory.Transactions.Interface;
namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Summary description for ReverseTransactionSetup.
	/// </summary>
	public class ReverseTransactionSetup : Welririx.UI.Web.Controls.Page
	{
        /// <summary>
        /// Each field is bound to the markup control with the same ID. Renaming a field without
        /// renaming the control leaves the field null.
        /// </summary>
        protected Welririx.UI.Web.Controls.Label Label1;
        protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
        protected Welririx.UI.Web.Controls.GroupBox gbComments;
		protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		protected Welririx.UI.Web.Controls.EditBox ebTransactionNumber;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
		protected Welririx.UI.Web.Controls.EditBox ebReason;
		#region "Web Form Designer generated code"
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first, so the header title is set and Page_Load is hooked
			// before the base init and the Load event run.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			base.HeaderTitle = "Reverse Transaction";
			this.Load += new EventHandler(this.Page_Load);
		}
		#endregion

		#region "Page Load"
		/// <summary>
		/// This handler does nothing, so the page only shows what its markup declares.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
				
		}
		#endregion
		
	}
}
