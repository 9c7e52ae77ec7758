/*
 * Code-behind for the transfer transaction page, which only sets its header title and wires an
 * empty Page_Load handler during OnInit.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;


namespace Welririx.Inventory.Transactions
{
	public partial class TransferTransactionSetup : Welririx.UI.Web.Controls.Page
	{


		private void Page_Load(object sender, EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
            // The title is set before base.OnInit, so it is already in place when the base page
            // initializes.
            this.HeaderTitle = "Transfer Transaction";
			this.InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
