/*
 * Code-behind for a reserve transaction page whose markup declares part, location, employee,
 * priority, date and work or service reference controls. It sets the header text and attaches two
 * handlers during initialization; both handler bodies are empty, so the page holds control
 * references but runs no logic of its own.
 */
using Welririx.Core;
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
    ///		Summary description for ReserveTransactionSetup.
    /// </summary>
    public class ReserveTransactionSetup : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// Fields receive the markup controls with matching IDs before OnInit runs.
        /// </summary>
        protected HTMLComments HTMLComments;
        protected GroupBox gbComments;
        protected EditBox ebServiceNumber;
        protected EditBox ebGroupProjectNumber;
        protected EditBox ebWorkOrderNumber;
        protected EditBox ebQuantity;
        protected EditBox ebDate;
        protected EditBox ebEmployee;
        protected GroupBox gbAdditionalInfo;
        protected EditBox ebPartDescription;
        protected EditBox ebPartNumber;
        protected EditBox ebLocationName;
        protected EditBox ebReserveEmployee;
        protected EditBox ebPriority;
        protected EditBox ebDateNeeded;
        protected EditBox ebLocation;
        protected NavigationBar NavigationBar1;
        protected EditBox ebStockArea;
	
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
            // ebPartDescription must already be bound when InitializeComponent subscribes to it;
            // if the markup lacked that control, the subscription line would throw a
            // NullReferenceException.
            base.OnInit(e);
        }
		
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ebPartDescription.TextChanged += new System.EventHandler(this.ebPartDescription_TextChanged);
            this.HeaderTitle = "Reserve Transaction";
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// Raised on postback when the description text changes, and it changes nothing.
        /// </summary>
        private void ebPartDescription_TextChanged(object sender, System.EventArgs e)
        {
        
        }
    }
}
