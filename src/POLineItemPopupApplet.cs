/*
 * Drives a modal search popup for purchase-order delivery lines. The InitView overloads record a
 * PO number, line number, delivery number, optional part number and a closed-PO flag, then load
 * POLineItemPopup.ascx. These values survive between requests through the SaveStateSettings,
 * RetrieveStateSettings and CleanUpStateSettings overrides, which all use the same state keys. On
 * the first load InitialLoad copies the values into the search edit boxes and searches with them,
 * while later PerformSearch calls filter by delivery status alone. OnSelect returns the chosen
 * row's PO, line and delivery numbers to the caller through CloseModalView, and the part popup
 * pair fills the part number box.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Web.UI.WebControls;

namespace Welririx.Inventory.Transactions
{
	[Serializable]
	public class POLineItemPopupApplet : SearchApplet
	{
		#region CONSTRUCTOR
		public POLineItemPopupApplet( )
		{
		}
		#endregion


		/// <summary>
		/// When true, both InitialLoad and PerformSearch add status codes L and O to the allowed
		/// delivery statuses A and S; it is set only by the InitView overload that takes a bool,
		/// and kept in state under mIncludeClosedPO.
		/// </summary>
		private bool m_IncludeClosedPO = false;

		/// <summary>
		/// InitialLoad filters by PO only when the number is above 1, so this default of 1 and any
		/// lower value mean no PO filter; likewise -1 in the line and delivery fields fails their
		/// &gt; 0 checks, and an empty part number adds no part filter.
		/// </summary>
		private int m_iPurchaseOrderNumber = 1;			// Default purchase order number
		private int m_iPOLineNumber = -1;
		private int m_iPODeliveryNumber = -1;
		private string m_sPartNumber = "";
        /// <summary>
        /// State key for the delivery number; the other four values use literal keys, so all three
        /// state methods must keep using this field for it.
        /// </summary>
        private string m_PO_DELIVERY_NUMBER="DELIVERY_NUMBER";

		#region PROTECTED

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue ( "mIPurchaseOrderNumber" );
			ClearStateValue ( "mIPOLineNumber" );
			ClearStateValue (m_PO_DELIVERY_NUMBER );
			ClearStateValue ( "mPartNumber" );
			ClearStateValue("mIncludeClosedPO");
		}

		/// <summary>
		/// Writes the five values under the same keys that RetrieveStateSettings reads and
		/// CleanUpStateSettings clears; a value added here must be added to both others.
		/// </summary>
		protected override void SaveStateSettings ( bool final )
		{
			base.SaveStateSettings ( final );
			SaveStateValue ( "mIPurchaseOrderNumber", m_iPurchaseOrderNumber );
			SaveStateValue ( "mIPOLineNumber", m_iPOLineNumber );
			SaveStateValue ( m_PO_DELIVERY_NUMBER, m_iPODeliveryNumber);
			SaveStateValue ( "mPartNumber", m_sPartNumber);
			SaveStateValue ( "mIncludeClosedPO", m_IncludeClosedPO);


		}

		
		/// <summary>
		/// The int casts and ToString expect every key to hold a value, so SaveStateSettings must
		/// have run for this applet before this is called; the bool is read with the generic
		/// getter.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			m_iPurchaseOrderNumber = ( int ) GetStateValue( "mIPurchaseOrderNumber" );
			m_iPOLineNumber = ( int ) GetStateValue( "mIPOLineNumber" );
			m_iPODeliveryNumber = ( int )GetStateValue(m_PO_DELIVERY_NUMBER);
			m_sPartNumber = GetStateValue( "mPartNumber" ).ToString();
            m_IncludeClosedPO = GetStateValue<bool>("mIncludeClosedPO");
			return base.RetrieveStateSettings ();
		}

		#endregion

		#region PUBLIC

		/// <summary>
		/// Overload for overridden method.
		/// </summary>
		/// <returns></returns>
		public Result InitView( int iPurchaseOrderNumber, int iPOLineNumber, int iPODeliveryNumber)
		{
			// Stores the three numbers before InitView loads the control, so InitialLoad can use
			// them as initial filters; the part number and closed-PO flag are left untouched,
			// which lets the other overloads set them first.
			Result result = Result.Success;
			this.m_iPurchaseOrderNumber = iPurchaseOrderNumber;
			this.m_iPOLineNumber = iPOLineNumber;
			this.m_iPODeliveryNumber = iPODeliveryNumber;
			result += InitView ( true, false, PagePath + "/POLineItemPopup.ascx" );
			return result;
		}

        /// <summary>
        /// Sets the closed-PO flag, then defers to the three-number overload; passing true makes
        /// the first search accept statuses A, S, L and O.
        /// </summary>
        public Result InitView(int iPurchaseOrderNumber, int iPOLineNumber, int iPODeliveryNumber, bool IncludeClosedPO)
        {
            m_IncludeClosedPO = IncludeClosedPO;
            return InitView(iPurchaseOrderNumber, iPOLineNumber, iPODeliveryNumber);
        }
		public Result InitView( int iPurchaseOrderNumber, int iPOLineNumber, int iPODeliveryNumber, string PartNumber)
		{
			Result result = Result.Success;
			this.m_sPartNumber = PartNumber;
			result += InitView( iPurchaseOrderNumber, iPOLineNumber, iPODeliveryNumber);
			return result;
		}

		/// <summary>
		/// Sets the HTML Page to use and splits the Applet into a Data and UI
		/// Applet.
		/// </summary>
		/// <returns></returns>
		public override Result InitView()
		{
			return InitView ( true, false, PagePath + "/POLineItemPopup.ascx" );
		}
		#endregion

		#region OVERRIDES

		/// <summary>
		/// Sets the POLine Item as default eventhough they are part in it.
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad ();
			// opList gathers one equality condition for each filter value that passes its check,
			// and opStatus holds the allowed delivery statuses, which end up nested inside opList.
			DBOperativeCollection opList = new DBOperativeCollection ( );
			DBOperativeCollection opStatus = new DBOperativeCollection( );
			const string ASSEMBLY = "Inventory.MaterialsManagement";
			opList.Clear();
			string dbItemName;
			// Each edit box is looked up by its rendered name; if one is not found, its filter is
			// skipped entirely, not just the display of its value. Only the part number box is
			// found through GetDecoratedName.
			EditBox ebPO = ( EditBox )FindControl ( "_ctl0_SearchEdit_ebPurchaseOrder" );
			if ( ebPO != null  && m_iPurchaseOrderNumber > 1 )
			{	// Valid number
				ebPO.Text = m_iPurchaseOrderNumber.ToString ( );
				dbItemName = "PurchaseOrderDelivery.PurchaseOrder.PurchaseOrderKey";
				opList.Add( new IDOperativeByCommonID(
					ASSEMBLY, dbItemName, ComparisonOperator.Equal,  m_iPurchaseOrderNumber ) );
			}
			ebPO = ( EditBox )FindControl ( "_ctl0_SearchEdit_ebPOLineItem" );
			if ( ebPO != null  && m_iPOLineNumber > 0 )
			{	// Valid number
				ebPO.Text = m_iPOLineNumber.ToString ( );
				dbItemName = "PurchaseOrderDelivery.PurchaseOrderLineItem.POLineNumber";
				opList.Add( new IDOperativeByCommonID(
					ASSEMBLY, dbItemName, ComparisonOperator.Equal, m_iPOLineNumber ) );
			}
			//----------------------------------------------------------
			ebPO = ( EditBox )FindControl ( "_ctl0_SearchEdit_ebPODelivery" );
			// Example: InitView(1234, 2, -1) puts 1234 in the PO box and 2 in the line box and
			// filters on both, while the -1 delivery number skips this block.
			if ( ebPO != null && m_iPODeliveryNumber > 0 )
			{
				ebPO.Text = m_iPODeliveryNumber.ToString ( );
				dbItemName = "PurchaseOrderDelivery.DeliveryNumber";
				opList.Add( new IDOperativeByCommonID( ASSEMBLY, dbItemName, ComparisonOperator.Equal, m_iPODeliveryNumber ) );
			}
			//-------------------------------------------------------
			ebPO = ( EditBox )FindControl ( GetDecoratedName ( "SearchEdit_ebPartNumber" ) );
			if ( ebPO != null && m_sPartNumber.Length > 0 )
			{
				ebPO.Text = m_sPartNumber;
				dbItemName = "PurchaseOrderDelivery.PurchaseOrderLineItem.PartCatalog.PartNumber";
				opList.Add( new IDOperativeByCommonID(
					ASSEMBLY, dbItemName, ComparisonOperator.Equal, m_sPartNumber ) );
			}
			//----------------------------------------------------------
			dbItemName = "PurchaseOrderDelivery.DeliveryStatus";
			// A and S are always allowed; the closed-PO flag adds L and O.
			opStatus.Add( new IDOperativeByCommonID( ASSEMBLY, dbItemName, ComparisonOperator.Equal, 'A' ) );
			opStatus.Add( new IDOperativeByCommonID( ASSEMBLY, dbItemName, ComparisonOperator.Equal, 'S' ) );
			if (m_IncludeClosedPO)
			{
				opStatus.Add(new IDOperativeByCommonID(ASSEMBLY, dbItemName, ComparisonOperator.Equal, 'L'));
				opStatus.Add(new IDOperativeByCommonID(ASSEMBLY, dbItemName, ComparisonOperator.Equal, 'O'));
			}
			// The status conditions go in as one nested group, built with Or for its members and
			// And for joining it to the rest, so a row must match one status and every value
			// filter.
			opList.Add( new IDOpNestCollection ( opStatus, Concatinator.Or, Concatinator.And ) );
			// Passes true here, while the PerformSearch override passes false.
			result += PerformSearch ( opList, true );
			return result;
		}

		/// <summary>
		/// Performs the default search on the delivery status.
		/// </summary>
		/// <returns></returns>
		public override Result PerformSearch()
		{
			// Later searches rebuild only the status group; the PO, line, delivery and part values
			// from InitialLoad are not added here.
			DBOperativeCollection opList = new DBOperativeCollection ( );
			DBOperativeCollection opStatus = new DBOperativeCollection ( );
			const string ASSEMBLY = "Inventory.MaterialsManagement";
			string dbItemName = "PurchaseOrderDelivery.DeliveryStatus";
			opStatus.Add( new IDOperativeByCommonID( ASSEMBLY, dbItemName, ComparisonOperator.Equal, 'A' ) );
			opStatus.Add( new IDOperativeByCommonID( ASSEMBLY, dbItemName, ComparisonOperator.Equal, 'S' ) );
			if (m_IncludeClosedPO)
			{
				opStatus.Add(new IDOperativeByCommonID(ASSEMBLY, dbItemName, ComparisonOperator.Equal, 'L'));
				opStatus.Add(new IDOperativeByCommonID(ASSEMBLY, dbItemName, ComparisonOperator.Equal, 'O'));
			}
			opList.Add(new IDOpNestCollection ( opStatus, Concatinator.Or, Concatinator.And ) );
			return base.PerformSearch ( opList, false );
		}

		/// <summary>
		/// Calls the Part popup for inventory Master 
		/// </summary>
		/// <returns></returns>
		public Result OpenPartPopup()
		{
			// Passes the current part number text to the part popup; PartPopupClosed receives what
			// that popup returns.
			string sPartNo = GetControlValueContaining ( "ebPartNumber" ).ToString ( );
			return CallChildApplet ( "Welririx.Inventory.Setup.PartPopupApplet", new EventDelegate ( this.PartPopupClosed ), sPartNo );
		}

		public Result PartPopupClosed ( params object[] info )
		{
			Result result = Result.Success;
			// A first argument that is a bool is ignored, as is a null or empty array; any other
			// value is turned to text and written into ebPartNumber, and that call's Result is
			// returned.
			if ( info != null && info.Length > 0 && ( ! ( info[ 0 ] is bool ) ) )
			{
				string sPartNumber = info[ 0 ].ToString ( );
				result = SetControlValue ( "ebPartNumber", sPartNumber );
			}
			return result;
		}

		/// <summary>
		/// Function that handles the OnClick event of
		/// Select Button.
		/// </summary>
		/// <returns></returns>
		public Result OnSelect( )
		{
			Result result = Result.Success;
			// If no control matches gdPOLineItemSearch or its value is not a GridState, the method
			// does nothing and reports success.
			GridState grid = GetControlValueContaining ( "gdPOLineItemSearch" ) as GridState;	// gets the state of the PO line item grid
			if ( grid != null )
			{
				if ( grid.SelectedRows.Count > 0 )
				{	// The user selected a row
					GridState.GridRow gridRow = grid.SelectedRows[ 0 ]; // the selected row
					// Cells are read by position: 1 holds the PO number, 3 the line number and 4
					// the delivery number; changing the grid's column order changes what is
					// returned, and each value must be a boxed int or the cast throws.
					int poNumber = ( int )( gridRow.Cells[ 1 ].Value );
					int iPOLineNumber = ( int )( gridRow.Cells[ 3 ].Value );
					int iDeliveryNumber = ( int )( gridRow.Cells[ 4 ].Value );
					// Only the first selected row is returned; the three numbers follow the false
					// argument in the same order that InitView takes them.
					CloseModalView ( false, poNumber, iPOLineNumber, iDeliveryNumber );
				}
				else
				{
					// With nothing selected the popup stays open and shows this message.
					OpenMessageBox ( "Select a row from the grid." );
				}
			}
			return result;
		}

		#endregion
	}
}
