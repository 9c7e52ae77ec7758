using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	///	This class provides the UI elements and controls for Inventory.InvoiceCostInfoViewer.
	/// </summary>
	public class InvoiceCostInfoViewer : Welririx.UI.Web.Controls.InfoViewerPage
	{

		#region User Code

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#endregion

		#region Web Form Designer generated code

		/// <summary>
		/// InitializeComponent sets HeaderTitle and the Load handler before base.OnInit, so both
		/// are in place ahead of the base page's Init work and the Load stage.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN : This call is required by the ASP.NET Web Form Designer.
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
            HeaderTitle = "Invoice Cost InfoViewer";

			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
