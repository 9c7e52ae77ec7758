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
    ///		Summary description for ProvideUnitCost.
    /// </summary>
    public class ProvideUnitCost : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// Each field is bound by name to the markup control with the same ID. A field with no
        /// matching control stays null.
        /// </summary>
        protected TextButton tbProvideUnitCost;
        protected RadioButtonArray rbUnitCost;
        protected EditBox ebUnitCost;
        protected TextTemplate TextTemplate1;
        protected TextTemplate TextTemplate2;
        protected NavigationBar NavigationBar1;
        protected GroupBox GroupBox1;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        /// <summary>
        /// The Load handler has to be attached during Init, because the page raises Load only after
        /// Init has returned.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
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
