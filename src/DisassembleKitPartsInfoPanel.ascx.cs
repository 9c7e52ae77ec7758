using System;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Code for the DisassembleKitPartsInfoPanel.ascx.
	/// </summary>
	public class DisassembleKitPartsInfoPanel : System.Web.UI.UserControl
	{
		/// <summary>
		/// Attached to Load in InitializeComponent, so it runs on every request, postbacks
		/// included.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The Load handler is attached before Init is raised; Load follows later in the
			// lifecycle, so it is in time.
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
        /// Each field below is filled from the control with the same ID in the .ascx markup;
        /// renaming either side alone leaves the field null.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid gdStockInformation;
        protected Welririx.UI.Web.Controls.GroupArea GroupArea2;
        protected Welririx.UI.Web.Controls.EditBox ebQtySpecified;
        protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
        protected Welririx.UI.Web.Controls.Label Label1;
        protected Welririx.UI.Web.Controls.EditBox ebKitQty;
        protected Welririx.UI.Web.Controls.GridColumn gcUnitCost;
        protected Welririx.UI.Web.Controls.GroupArea GroupArea1;
	}
}
