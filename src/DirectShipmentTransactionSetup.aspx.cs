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
	/// Direct Shipment Transaction page code behind class.
	/// </summary>
	public class DirectShipmentTransactionSetup : Welririx.UI.Web.Controls.Page
	{
		/// <summary>HTML Comments user control</summary>
		protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;
		/// <summary>GroupBox containing comments</summary>
		protected Welririx.UI.Web.Controls.GroupBox gbComments;
		/// <summary>EditBox showing the packing slip number</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPackingSlipNumber;
		/// <summary>EditBox showing the quoted cost for the purchase order</summary>
		protected Welririx.UI.Web.Controls.EditBox ebQuotedCostForPO;
		/// <summary>EditBox showing the quantity ordered</summary>
		protected Welririx.UI.Web.Controls.EditBox ebQtyOrdered;
		/// <summary>EditBox showhing the quantity per unit of purchase</summary>
		protected Welririx.UI.Web.Controls.EditBox ebQtyPerUOP;
		/// <summary>EditBox showing the number of parts received.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartsReceived;
		/// <summary>EditBox showing the total cost for all parts</summary>
		protected Welririx.UI.Web.Controls.EditBox ebTotalCost;
		/// <summary>EditBox showing the unit of issue.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebUnitOfIssue;
		/// <summary>EditBox showing the back ordered quantity.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebBackOrderQty;
		/// <summary>EditBox showing the quantity to transact.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		/// <summary>EditBox showing the unit cost of the part.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebUnitCost;
		/// <summary>EditBox showing the ware house used.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebTransactionLocation;
		/// <summary>EditBox showing thet tranaction date</summary>
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		/// <summary>EditBox showing issueing employee.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
		/// <summary>GroupBox containing the associated records.</summary>
		protected Welririx.UI.Web.Controls.GroupBox gbAssociated;
		/// <summary>EditBox showing the purchase order line item.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPOLineItem;
		/// <summary>EditBox showing the vendor part number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebVendorPartNumber;
		/// <summary>EditBox showing the vendor name.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebVendor;
		/// <summary>EditBox showing the manufacturer's part number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebManufPartNumber;
		/// <summary>EditBox showing the manufacturer name.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebManufacturer;
		/// <summary>EditBox showing the short description of the shipping container.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebContainer;
		/// <summary>EditBox showing the Carrier name.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebCarrier;
		/// <summary>EditBox showing the purchase order number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPurchaseOrder;
		/// <summary>GroupBox containing the information about the paty the part came from.</summary>
		protected Welririx.UI.Web.Controls.GroupBox gbVendorInfo;
		/// <summary>EditBox showing the part description.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		/// <summary>EditBox showing the part number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		/// <summary>EditBox showing the receiving employee name.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebRecEmployee;
		/// <summary>EditBox showing the service record number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebServiceNumber;
		/// <summary>EditBox showing the group project number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebGroupProjectNumber;
		/// <summary>EditBox showing the work order number.</summary>
		protected Welririx.UI.Web.Controls.EditBox ebWorkOrderNumber;
		/// <summary>The navigation bar for framework pages.</summary>
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		/// <summary>The "From" Budget label (can be hidden)</summary>
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		/// <summary>The User Control Container that has the budget selection drop 
		/// down (can be hidden)</summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		/// <summary>The User Control Container that has the budget selection drop 
		/// down (can be hidden)</summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		/// <summary>The "To" Budget label (can be hidden)</summary>
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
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
			// InitializeComponent runs before base.OnInit so that HeaderTitle is already assigned
			// and Page_Load already attached when the base class raises the Init event. Load comes
			// after Init in the page lifecycle, so attaching the handler here is early enough;
			// attaching it at or after Load would mean it does not run for that request. Each
			// request builds a new page instance, so the handler is attached once per request,
			// postbacks included, and never piles up. Leaving out base.OnInit would stop the Init
			// event from reaching any other subscriber.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderTitle = "Direct Shipment Transaction";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
