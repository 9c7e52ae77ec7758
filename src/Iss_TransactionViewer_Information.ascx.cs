/*
 * Code-behind for a user control that holds only control references and event wiring. OnInit calls
 * InitializeComponent, which subscribes the empty Page_Load to Load, and then runs the base
 * initialization.
 */
using System;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Code for the Iss_TransactionViewer_Information.ascx.
	/// </summary>
	public class Iss_TransactionViewer_Information : System.Web.UI.UserControl
	{
		/// <summary>
		/// Does nothing yet. Because InitializeComponent subscribes it, any logic added here runs
		/// on every load, postbacks included.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// The Load subscription is made before base.OnInit. Load fires later in the page life
		/// cycle, so the handler is attached in time.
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
		#endregion

        /// <summary>
        /// ASP.NET assigns each field the declared control whose ID matches its name. A field with
        /// no matching control stays null.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebDestBudgetNo;
        protected Welririx.UI.Web.Controls.EditBox ebSourceBudgetNo;
        protected Welririx.UI.Web.Controls.EditBox ebDate;
        protected Welririx.UI.Web.Controls.EditBox ebEmployee;
        protected Welririx.UI.Web.Controls.EditBox ebQuantity;
        protected Welririx.UI.Web.Controls.EditBox ebUnitOfIssue;
        protected Welririx.UI.Web.Controls.EditBox ebGroupProjectNumber;
        protected Welririx.UI.Web.Controls.EditBox ebWorkOrderNumber;
        protected Welririx.UI.Web.Controls.EditBox ebTransactionLocation;
        protected Welririx.UI.Web.Controls.EditBox ebResTransNumber;
        protected Welririx.UI.Web.Controls.EditBox ebTotalCost;
        protected Welririx.UI.Web.Controls.EditBox ebPartsIssued;
        protected Welririx.UI.Web.Controls.EditBox ebServiceNumber;
        protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
        protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
        protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
        protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
        protected Welririx.UI.Web.Controls.EditBox ebRecEmployee;
	}
}
