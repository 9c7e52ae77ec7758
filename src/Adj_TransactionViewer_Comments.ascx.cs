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
	/// Summary description for Adj_TransactionViewer_Comments.
	/// </summary>
    public class Adj_TransactionViewer_Comments : System.Web.UI.UserControl
	{
        /// <summary>
        /// The name must match the control ID in the markup, or the field stays null and the
        /// subscription in InitializeComponent throws.
        /// </summary>
        protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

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
            this.HTMLComments.TextChanged += new System.EventHandler(this.HTMLComments_TextChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}

        /// <summary>
        /// Empty, but InitializeComponent subscribes to it.
        /// </summary>
        private void HTMLComments_TextChanged(object sender, System.EventArgs e)
        {

        }
    }
}
