/*
 * Holds the server controls of the reverse transaction lookup: edit boxes for part number,
 * description, location, stock area and transaction-by, a transaction grid, a search range and a
 * search grid layout. ASP.NET binds each field to the markup control with the same ID. The reverse
 * transaction applet fills the part, description, location and stock area boxes from its popups by
 * control name, while this class only wires an empty Load handler.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Utilities;
using Welririx.Core.Business;
using Welririx.UI.Web;
using UI = Welririx.UI.Web.Controls;
using Welririx.Terms;
using Web = System.Web;
using WebControls = System.Web.UI.WebControls;
using Globalization = System.Globalization;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    ///	This class provides the Lookup UI elements and controls for Welririx.Inventory.Transactions.ShowReverseTransactionApplet.
    /// </summary>
    public class ShowReverseTransactionLookup : System.Web.UI.UserControl
    {

        #region User Code

        private void Page_Load(object sender, System.EventArgs e)
        {

        }

        #endregion

        #region Controls


        /// <summary>
        /// The applet writes the part description it loads from the part catalog into this box
        /// after a part is picked.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
        protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
        protected Welririx.UI.Web.Controls.EditBox ebLocationName;
        protected Welririx.UI.Web.Controls.EditBox ebStockArea;
        protected Welririx.UI.Web.Controls.Grid gdTransactionLookup;
        protected Welririx.UI.Web.Controls.SearchRange SearchRange1;
        protected Welririx.UI.Web.Controls.EditBox ebTransactionBy;
        protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
        #endregion

        #region Web Form Designer generated code

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN : This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The base call raises Init for other subscribers once the Load handler is attached.
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }

        #endregion
    }
}
