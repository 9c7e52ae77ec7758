/*
 * Holds typed references to the edit boxes, labels and user control containers declared in the
 * matching markup. It adds no behaviour of its own: Page_Load is empty and the only wiring is the
 * Load handler attached during OnInit.
 */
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
    ///		Summary description for Rec_TransactionViewer_AssociatedInformation.
    /// </summary>
    public class Rec_TransactionViewer_AssociatedInformation : System.Web.UI.UserControl
    {
        /// <summary>
        /// ASP.NET assigns each protected field the markup control whose ID matches the field name,
        /// so renaming a field without renaming its control leaves the field null.
        /// </summary>
        protected EditBox ebPackingSlipNumber;
        protected EditBox ebQuotedCostForPO;
        protected EditBox ebQtyOrdered;
        protected EditBox ebQtyPerUOP;
        protected EditBox ebPartsReceived;
        protected EditBox ebAreaAvgCost;
        protected EditBox ebTotalCost;
        protected EditBox ebDestBudgetNo;
        protected EditBox ebSourceBudgetNo;
        protected EditBox ebBackOrderQty;
        protected EditBox ebUnitOfIssue;
        protected EditBox ebQuantity;
        protected EditBox ebUnitCost;
        protected EditBox ebTransactionLocation;
        protected EditBox ebDate;
        protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
        protected UserControlContainer uccSourceBudgetNum;
        protected UserControlContainer uccDestBudgetNum;
        protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
        protected EditBox ebEmployee;
	
        /// <summary>
        /// Runs on every request, postbacks included, but does nothing, so the controls show only
        /// what the markup or other code puts in them.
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
            // InitializeComponent runs before the base call, so the Load handler is attached
            // before base Init processing and before Load is raised.
            base.OnInit(e);
        }
		
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
