/*
 * Code-behind for a page derived from the framework's Page that declares a kit-parts tree, a
 * splitter, group boxes, a navigation bar, a button, a user-control container and several grid
 * columns, with no logic of its own. OnInit calls InitializeComponent, which only attaches the
 * empty Page_Load handler, and then base.OnInit. Unlike the setup pages, it sets no HeaderTitle.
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
    public class AssembleKitParts : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.GridColumn gdLocation;
        protected Welririx.UI.Web.Controls.GridColumn gdQtySpecified;
        protected Welririx.UI.Web.Controls.GridColumn gdQtyNeeded;
        protected Welririx.UI.Web.Controls.GridColumn gdSerialNumber;
        protected Welririx.UI.Web.Controls.GridColumn gdLotNumber;
        protected Welririx.UI.Web.Controls.UserControlContainer UserControlContainer1;
        protected Welririx.UI.Web.Controls.GroupBox gbTree;
        protected Welririx.UI.Web.Controls.Splitter Splitter1;
        protected Welririx.UI.Web.Controls.Tree trKitParts;
        protected Welririx.UI.Web.Controls.GroupBox gbStockInfoPanel;
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.Button button1;
        /// <summary>
        /// Like the other GridColumn fields, this is filled from the markup by ID; a field with no
        /// matching control stays null.
        /// </summary>
        protected Welririx.UI.Web.Controls.GridColumn gdStockInformationKey;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Handlers are attached before base.OnInit so they are in place before the Init event is
        /// raised.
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
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
