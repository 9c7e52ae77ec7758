using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.Transactions
{
	public class DirectShipmentLookup : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.Grid gdAreaLocationsLookup;
		/// <summary>
		/// This editor must exist in the markup, because InitializeComponent subscribes to its
		/// TextChanged event during OnInit and a null field would throw there.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebStockArea;

		protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		protected Welririx.UI.Web.Controls.GridColumn gcPartNumber;
		protected Welririx.UI.Web.Controls.GridColumn gcPartDescription;
		protected Welririx.UI.Web.Controls.GridColumn gcStockInfoKey;
		protected Welririx.UI.Web.Controls.EditBox ebLocationName;
		protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;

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
			// Both handlers are attached before base.OnInit raises Init.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ebStockArea.TextChanged += new System.EventHandler(this.ebStockArea_TextChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// This handler is empty, so editing the stock area on postback does not refresh the grid
		/// from here.
		/// </summary>
		private void ebStockArea_TextChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
