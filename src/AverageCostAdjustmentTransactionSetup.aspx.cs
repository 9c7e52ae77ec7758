/*
 * Code-behind for a setup page derived from the framework's Page that declares its edit boxes, the
 * DDBAdjustmentType drop-down, a comments box, budget-number labels and containers, and a
 * navigation bar. OnInit runs InitializeComponent first, which attaches an empty TextChanged
 * handler to ebEmployee and the empty Page_Load handler and sets HeaderTitle to "Average Cost
 * Adjustment Transaction"; base.OnInit follows.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Inventory;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    /// Summary description for AverageCostAdjustmentTransactionSetup.
    /// </summary>
    public class AverageCostAdjustmentTransactionSetup : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;
        protected Welririx.UI.Web.Controls.GroupBox gbComments;
        protected Welririx.UI.Web.Controls.EditBox ebReason;
        protected Welririx.UI.Web.Controls.EditBox ebDate;
        protected Welririx.UI.Web.Controls.EditBox ebEmployee;
        protected Welririx.UI.Web.Controls.GroupBox gbAdditionalInfo;
        protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
        protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
        protected Welririx.UI.Web.Controls.EditBox ebLocationName;
        protected Welririx.UI.Web.Controls.EditBox ebUnitCost;
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        /// <summary>
        /// DDBAdjustmentType is the page's only drop-down; nothing in this class adds its items.
        /// </summary>
        protected Welririx.UI.Web.Controls.DropDownBox DDBAdjustmentType;
        protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
        protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
        protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
        protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
        protected Welririx.UI.Web.Controls.EditBox ebStockArea;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// InitializeComponent dereferences ebEmployee, so the markup must contain a control with
        /// that ID or initialization throws a NullReferenceException.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.ebEmployee.TextChanged += new System.EventHandler(this.ebEmployee_TextChanged);
            this.HeaderTitle = "Average Cost Adjustment Transaction";
            this.Load += new System.EventHandler(this.Page_Load);

        }

        /// <summary>
        /// With an empty body, a text change in ebEmployee triggers no server-side action.
        /// </summary>
        private void ebEmployee_TextChanged(object sender, System.EventArgs e)
        {

        }
    }
}
