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
	/// Disassemble Transaction page code behind class.
	/// </summary>
	public class DisassembleTransactionSetup : Welririx.UI.Web.Controls.Page
	{
		/// <summary>HTML Comments user control</summary>
		protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;
		/// <summary>GroupBox containing comments</summary>
		protected Welririx.UI.Web.Controls.GroupBox gbComments;
		/// <summary>EditBox showing the quantity to disassemble.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		/// <summary>EditBox showing thet transaction date</summary>
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		/// <summary>EditBox showing disassembling employee.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
		/// <summary>GroupBox containing additional information.</summary>
		protected Welririx.UI.Web.Controls.GroupBox gbAdditionalInfo;
		/// <summary>EditBox showing the part description.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		/// <summary>EditBox showing the part number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		/// <summary>EditBox showing the ware house used.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebLocationName;
		/// <summary>The navigation bar for framework pages.</summary>
		protected Welririx.UI.Web.Controls.NavigationBar nbDisassemble;
		/// <summary>EditBox showing the stock area.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebStockArea;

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
			// InitializeComponent must run first so HeaderTitle is set and Page_Load attached
			// before base.OnInit raises Init; Load comes later in the lifecycle, so the handler is
			// in place when it fires. Dropping base.OnInit would keep Init from other subscribers.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderTitle = "Disassemble Transaction";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
