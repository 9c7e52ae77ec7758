using System;
using Welririx.UI.Web.Controls;
using Welririx.Inventory;
using Welririx.Core;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	///	Transaction page.
	/// </summary>
	public class Tfr_TransactionViewer : System.Web.UI.UserControl
	{
		#region Member Variables 

		/// <summary>
		/// Each field is protected and named after a control ID so that ASP.NET can assign the
		/// matching control declared in the .ascx markup. Renaming a field or an ID breaks that
		/// link, and the field then stays null.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebTransactionNo;
		protected Welririx.UI.Web.Controls.TabPane tpTRInfoViewer;
		protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		protected Welririx.UI.Web.Controls.EditBox ebDestStockArea;
		protected Welririx.UI.Web.Controls.EditBox ebSourceStockArea;
		protected Welririx.UI.Web.Controls.EditBox ebDestLocationName;
		protected Welririx.UI.Web.Controls.EditBox ebSourceLocationName;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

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
			// Designer setup runs before base.OnInit raises the Init event, so anything
			// InitializeComponent subscribes is already attached when that event fires.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion
	}
	}
