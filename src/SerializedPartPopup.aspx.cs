namespace Welririx.Inventory.Transactions
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	public class SerializedPartPopup : Welririx.UI.Web.Controls.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			// Called ahead of base.OnInit, so the base page sees HeaderTitle already set when its
			// Init handling runs.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			base.HeaderTitle = "SerializedPartPopup Part Popup";
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
