using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Inventory;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Summary description for Cad_TransactionViewer_Information.
	/// </summary>
	public class Cad_TransactionViewer_Information : System.Web.UI.UserControl
	{
        /// <summary>
        /// Each field is bound by ID to a control in the markup, including the budget number
        /// containers and the adjustment type drop-down.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebReason;
        protected Welririx.UI.Web.Controls.EditBox ebUnitCost;
        protected Welririx.UI.Web.Controls.EditBox ebDate;
        protected Welririx.UI.Web.Controls.DropDownBox DDBAdjustmentType;
        protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
        protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
        protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
        protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
        protected Welririx.UI.Web.Controls.EditBox ebEmployee;

		/// <summary>
		/// As a user control, this Load runs after the hosting page's Load on every request.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent precedes base.OnInit so the Load handler is attached before Init
            // is raised.
            base.OnInit(e);
        }
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
