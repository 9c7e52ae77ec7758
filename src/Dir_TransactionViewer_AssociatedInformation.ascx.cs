using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.Inventory.Transactions
{
	using Welririx.UI.Web.Controls;

	public class Dir_TransactionViewer_AssociatedInformation : System.Web.UI.UserControl
	{
		/// <summary>
		/// Each field is filled by the markup control with the same ID. If a field's name has no
		/// matching control, that field stays null.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebPOLineItem;
		protected Welririx.UI.Web.Controls.EditBox ebCarrier;
		protected Welririx.UI.Web.Controls.EditBox ebContainer;

		protected Welririx.UI.Web.Controls.EditBox ebPurchaseOrder;
		protected Welririx.UI.Web.Controls.EditBox ebVendorPartNumber;
		protected Welririx.UI.Web.Controls.EditBox ebVendor;
		protected Welririx.UI.Web.Controls.EditBox ebManufPartNumber;
		protected Welririx.UI.Web.Controls.EditBox ebManufacturer;
		/// <summary>
		/// This handler is empty, so every editor shows whatever the markup or the host page puts
		/// into it.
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
			// The handler is wired before base.OnInit, so it is attached before Init is raised.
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
