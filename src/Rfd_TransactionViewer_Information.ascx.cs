/*
 * User control that declares fields for the fields of a transaction viewer. ASP.NET fills the
 * fields from child controls with matching IDs. OnInit calls InitializeComponent, which only wires
 * an empty Load handler; unlike the pages, it sets no header title.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.User.Compatibility;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.Inventory.AggregateTypes;


namespace Welririx.Inventory.Transactions
{
	#region "Class Definition"
	/// <summary>
	///		Summary description for Rfd_TransactionViewer_Information.
	///	</summary>
	public class Rfd_TransactionViewer_Information : System.Web.UI.UserControl
	{
        /// <summary>
        /// Each field name must match a control ID in the control's markup, or the field stays
        /// null.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebTotalCost;
        protected Welririx.UI.Web.Controls.EditBox ebRMANumber;
        protected Welririx.UI.Web.Controls.EditBox ebDestBudgetNo;
        protected Welririx.UI.Web.Controls.EditBox ebSourceBudgetNo;
        protected Welririx.UI.Web.Controls.EditBox ebReason;

		protected Welririx.UI.Web.Controls.EditBox ebDirTransNumber;
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebTransactionLocation;
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;

		
		/// <summary>
		/// Label and container pairs for the source and destination budget numbers.
		/// </summary>
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;

		
		#region "UI Variable Declaration"
		/// <summary>
		/// The reopen-PO value is a check box here rather than an edit box.
		/// </summary>
		protected Welririx.UI.Web.Controls.CheckBox cbReopenPO;
		#endregion
		
		
		/// <summary>
		/// Registered for Load but empty.
		/// </summary>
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
			// The Load handler is wired before the base OnInit runs.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new EventHandler(this.Page_Load);
		}
		#endregion
	}
	#endregion

}
