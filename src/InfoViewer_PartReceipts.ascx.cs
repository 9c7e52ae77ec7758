/*
 * Code-behind for a user control that only wires lifecycle plumbing: OnInit attaches an empty Load
 * handler and then calls the base UserControl, so the markup alone determines what is shown.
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
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using UI = Welririx.UI.Web.Controls;
using Welririx.Terms;
using Web = System.Web;
using WebControls = System.Web.UI.WebControls;
using Globalization = System.Globalization;
using Welririx.UI.Web.Handlers;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    ///	This class provides the UI elements and controls for TransactionsApplet.InfoViewer_PartReceipts
    /// </summary>
    public class InfoViewer_PartReceipts : System.Web.UI.UserControl
    {

        #region User Code

        /// <summary>
        /// This Load handler is empty; it is invoked on each request through the subscription made
        /// in InitializeComponent.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            
        }

        #endregion

        #region Web Form Designer generated code

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN : This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Calling the base after InitializeComponent keeps the normal Init event firing;
            // leaving it out would stop Init from reaching other subscribers.
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }

        #endregion
    }
}
