/*
 * Code-behind for a page that shows part, quantity, cost, reason and return-number controls, a
 * check box and budget containers for a return from direct shipment. The class name does not match
 * the file name, and the markup must name this class for the fields to bind. Only the header text
 * and an empty Load handler are set, so all field values come from the markup.
 */
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    ///		Summary description for ReturnFromDirectShipmentTransaction.
    /// </summary>
    public class ReturnFromDirectShipmentTransaction : Welririx.UI.Web.Controls.Page
    {
        protected EditBox ebPartDescription;
        protected EditBox ebPartNumber;
        protected HTMLComments HTMLComments;
        protected GroupBox gbComments;
        protected EditBox ebRMANumber;
        protected EditBox ebTotalCost;
        protected EditBox ebReason;
        protected EditBox ebQuantity;
        protected EditBox ebTransactionLocation;
        protected EditBox ebDate;
        protected EditBox ebEmployee;
        protected GroupBox gbAssociated;
        /// <summary>
        /// Only declared here: nothing in this class reads or sets the check box's state.
        /// </summary>
        protected Welririx.UI.Web.Controls.CheckBox cbReopenPO;
        protected EditBox ebDirTransNumber;
        protected NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
        protected UserControlContainer uccSourceBudgetNum;
        protected UserControlContainer uccDestBudgetNum;
        protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
        protected EditBox ebStockArea;

        /// <summary>
        /// Runs on every request and does nothing, so the check box and edit boxes are neither
        /// filled nor read here.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The header title is assigned in InitializeComponent, which runs before base Init
            // processing.
            base.OnInit(e);
        }
		
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderTitle = "Return From Direct Shipment Transaction";
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
