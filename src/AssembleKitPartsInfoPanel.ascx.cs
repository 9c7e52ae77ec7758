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
	/// Summary description for AssembleKitPartsInfoPanel.
	/// </summary>
    public class AssembleKitPartsInfoPanel : System.Web.UI.UserControl
    {
        /// <summary>
        /// Names such as Label1 and gridColumn1 are the markup IDs, so a rename must change both
        /// the field and the markup.
        /// </summary>
        protected Welririx.UI.Web.Controls.Label Label1;
        protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
        protected Welririx.UI.Web.Controls.EditBox ebQtyNeeded;
        protected Welririx.UI.Web.Controls.EditBox ebQtySpecified;
        protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn2;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn3;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn4;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn5;
        protected Welririx.UI.Web.Controls.Grid gdStockInformation;
        protected Welririx.UI.Web.Controls.GroupArea GroupArea2;

        /// <summary>
        /// Fires after the hosting page's Load, because child controls load after their page.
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
            // The Load handler is registered before base.OnInit raises Init for this control.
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
