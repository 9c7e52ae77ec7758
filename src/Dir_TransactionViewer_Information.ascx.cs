/*
 * Holds the server-side references to the edit boxes, labels and user-control containers of a
 * transaction information panel, and attaches its event handlers during initialization. Both
 * Page_Load and the back-order quantity handler have empty bodies, so this class itself neither
 * sets nor reads any of these values.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.Inventory.Transactions
{
	using Welririx.UI.Web.Controls;

	public class Dir_TransactionViewer_AssociatedInformation1 : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ebQuotedCostForPO;
		protected Welririx.UI.Web.Controls.EditBox ebQtyOrdered;
		protected Welririx.UI.Web.Controls.EditBox ebQtyPerUOP;
		protected Welririx.UI.Web.Controls.EditBox ebPartsReceived;
		protected Welririx.UI.Web.Controls.EditBox ebTotalCost;
		protected Welririx.UI.Web.Controls.EditBox ebServiceNumber;
		protected Welririx.UI.Web.Controls.EditBox ebGroupProjectNumber;
		protected Welririx.UI.Web.Controls.EditBox ebWorkOrderNumber;

		protected Welririx.UI.Web.Controls.EditBox ebPackingSlipNumber;
		protected Welririx.UI.Web.Controls.EditBox ebDestBudgetNo;
		protected Welririx.UI.Web.Controls.EditBox ebSourceBudgetNo;
		protected Welririx.UI.Web.Controls.EditBox ebRecEmployee;
		protected Welririx.UI.Web.Controls.EditBox ebBackOrderQty;

		protected Welririx.UI.Web.Controls.EditBox ebUnitOfIssue;
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebUnitCost;
		protected Welririx.UI.Web.Controls.EditBox ebTransactionLocation;
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		/// <summary>
		/// The source and destination budget numbers each pair a label with a user-control
		/// container, unlike the other fields, which are plain edit boxes; ebSourceBudgetNo and
		/// ebDestBudgetNo also exist as edit boxes.
		/// </summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load and TextChanged handlers are
		/// attached first; ebBackOrderQty must already be bound when it runs, or attaching its
		/// handler throws.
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
			this.ebBackOrderQty.TextChanged += new System.EventHandler(this.ebBackOrderQty_TextChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Attached to ebBackOrderQty.TextChanged in InitializeComponent; its body is empty, so a
		/// text change there has no effect in this class.
		/// </summary>
		private void ebBackOrderQty_TextChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
