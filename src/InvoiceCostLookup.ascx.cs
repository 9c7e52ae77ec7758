using System;
using Welririx.Core;
using System.Web.UI;


namespace Welririx.Inventory.Transactions
{
	public class InvoiceCostLookup : UserControl
	{
		/// <summary>
		/// Wired to Load in InitializeComponent. Load fires on every request, postbacks included,
		/// so code placed here runs each time.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		#region Web Form Designer generated code
		/// <summary>
		/// Sets up the initialization method.
		/// Large Scale Comment: Sets up the components for the objects in the screen.
		/// Medium Scale Comment: Creates the local methods of the objects in the screen.
		/// Small Scale Comment: N/A
		/// </summary>
		/// <param name="e">EventArgs object.</param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The Load handler is attached before base.OnInit raises Init. Load comes later in the
			// page life cycle either way, so this order only matters to handlers added to Init.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// Large Scale Comment: Sets up the objects and specify their events.
		/// Medium Scale Comment: Adds relevant objects to the controls in the screen.
		/// Assigns event to the Page load object.
		/// Small Scale Comment: N/A
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

}
