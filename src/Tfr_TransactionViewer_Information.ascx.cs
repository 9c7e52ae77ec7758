using System;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Transaction information panel.
	/// </summary>
	public class Tfr_TransactionViewer_Information : System.Web.UI.UserControl
	{
		#region Member Variables 

		/// <summary>
		/// These protected fields are bound by control ID to controls declared in the .ascx markup.
		/// A field whose name matches no ID stays null.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebTotalCost;
		protected Welririx.UI.Web.Controls.EditBox ebDestBudgetNo;
		protected Welririx.UI.Web.Controls.EditBox ebSourceBudgetNo;
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		protected Welririx.UI.Web.Controls.EditBox ebRecEmployee;
		protected Welririx.UI.Web.Controls.EditBox ebReason;

		/// <summary>
		/// Source and destination budget numbers each have a Label and a UserControlContainer, and
		/// the two sides are kept symmetric.
		/// </summary>
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;


		#endregion

	#region Page_Load
		/// <summary>
		/// This method invoke every time Page object load.  This method is used to 
		/// bind server controls to one or more data sources.
		/// </summary>
		/// <param name="sender">Name of the object that generates this event</param>
		/// <param name="e">An EventArgs that contains the event data</param>
		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		#endregion

	#region OnInit
		/// <summary>
		/// OnInit method is called when this user control load.
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent has to run first because it hooks Page_Load to Load, so
			// Page_Load runs on every request, postbacks included.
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
