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
    /// Summary description for Adj_TransactionViewer1.
    /// </summary>
    public class Adj_TransactionViewer1 : System.Web.UI.UserControl
    {
        /// <summary>
        /// These fields are bound by name to controls declared in the markup, so each name must
        /// match a control ID.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebTransactionNo;
        protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
        protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
        protected Welririx.UI.Web.Controls.EditBox ebLocationName;
        protected Welririx.UI.Web.Controls.TabPane tpTRInfoViewer;
        protected Welririx.UI.Web.Controls.EditBox ebStockArea;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so both handlers are attached before
            // the Load and TextChanged events can be raised.
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        { 
            this.ebLocationName.TextChanged += new System.EventHandler(this.ebLocationName_TextChanged);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Empty, but InitializeComponent subscribes to it, so removing it also means removing that
        /// subscription.
        /// </summary>
        private void ebLocationName_TextChanged(object sender, System.EventArgs e)
        {

        }
    }
}
