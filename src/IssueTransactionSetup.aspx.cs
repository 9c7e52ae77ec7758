using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Inventory;
using Welririx.Inventory.Interfaces;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Issue Transaction page code behind class.
	/// </summary>
	public class IssueTransactionSetup : Welririx.UI.Web.Controls.Page
	{
		/// <summary>EditBox showing the part number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		/// <summary>EditBox showing the part description.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		/// <summary>EditBox showing the ware house used.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebLocationName;
		/// <summary>GroupBox containing controller editors.</summary>
		protected Welririx.UI.Web.Controls.GroupBox gbAdditionalInfo;
		/// <summary>HTML Comments user control</summary>
		protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;
		/// <summary>GroupBox containing comments</summary>
		protected Welririx.UI.Web.Controls.GroupBox gbComments;
		/// <summary>EditBox showing the unit of issue.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebUnitOfIssue;
		/// <summary>EditBox showing the service reservation number</summary>
		protected Welririx.UI.Web.Controls.EditBox ebResTransNumber;
		/// <summary>EditBox showing the ware house used.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebTransactionLocation;
		/// <summary>EditBox showing the service number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebServiceNumber;
		/// <summary>EditBox showing the group project number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebGroupProjectNumber;
		/// <summary>EditBox showing the work order number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebWorkOrderNumber;
		/// <summary>EditBox showing the quantity to issue.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		/// <summary>EditBox showing thet transaction date</summary>
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		/// <summary>EditBox showing receiveing employee.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebRecEmployee;
		/// <summary>EditBox showing issueing employee.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
		/// <summary>EditBox showing the stock area.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebStockArea;
		/// <summary>GroupBox for the budgets and the service no.</summary>
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		/// <summary>The "From" Budget label (can be hidden)</summary>
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		/// <summary>The User Control Container that has the budget selection drop 
		/// down (can be hidden)</summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		/// <summary>The "To" Budget label (can be hidden)</summary>
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		/// <summary>The User Control Container that has the budget selection drop 
		/// down (can be hidden)</summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		/// <summary>The navigation bar for framework pages.</summary>
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;

		#region Event Handlers
		/// <summary>
		/// When the page loads...
		/// </summary>
		/// <param name="sender">Object raising the click event.</param>
		/// <param name="e">Arguments of the Click event.</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion //Event Handlers

		#region Web Form Designer generated code
		/// <summary>
		/// Create the event handlers for this page.
		/// </summary>
		/// <param name="e">Arguments of the event.</param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent has to come before base.OnInit: it assigns HeaderTitle and
			// attaches Page_Load, and both are then in place when the base class raises Init. Load
			// is raised after Init, so attaching the handler during OnInit is early enough;
			// attaching it at or after Load would miss the current request. A new page instance is
			// built per request, postbacks included, so the handler is attached exactly once each
			// time and does not accumulate. Removing base.OnInit would keep the Init event from
			// reaching any other handler.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderTitle = "Issue Transaction";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
