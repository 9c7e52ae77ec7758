using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.User.Compatibility;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.Inventory.AggregateTypes;


namespace Welririx.Inventory.Transactions
{
	/// <summary>
	///		Summary description for Rfr_TransactionViewer_Information.
	///	</summary>
	public class Rfr_TransactionViewer_Information : System.Web.UI.UserControl
	{
		/// <summary>
		/// These fields are bound by ID to controls in the user control markup. This class never
		/// sets their values.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebLocation;
		protected Welririx.UI.Web.Controls.EditBox ebResTransNumber;
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebReserveEmployee;
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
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
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			ebEmployee.TextChanged += new System.EventHandler(ebEmployee_TextChanged);
			this.Load += new EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// InitializeComponent dereferences ebEmployee during OnInit, so the markup must declare
		/// that control or OnInit throws. This handler does nothing.
		/// </summary>
		private void ebEmployee_TextChanged(object sender, System.EventArgs e)
		{

		}
	}
}
