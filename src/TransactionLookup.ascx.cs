/*
 * Code-behind for the transaction lookup user control. OnInit wires an empty Page_Load to Load
 * before the base initialization runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web;

namespace Welririx.Inventory.Transactions
{
	public partial class TransactionLookup : System.Web.UI.UserControl
	{


		private void Page_Load(object sender, EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			this.InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
