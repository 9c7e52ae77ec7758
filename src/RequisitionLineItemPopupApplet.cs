using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Inventory.Transactions
{
    [Serializable]
    public class RequisitionLineItemPopupApplet : SearchApplet
    {
        #region CONSTRUCTOR
        public RequisitionLineItemPopupApplet()
            : base()
        {
        }
        #endregion

        #region OVERRIDES
        public override Result InitView()
        {
            return InitView( true, false, PagePath + "/RequisitionLineItemPopup.ascx" );
        }

        /// <summary>
        /// Performs the default search on the line item status.
        /// </summary>
        /// <returns></returns>
        public override Result PerformSearch()
        {
            // Each NotEqual condition rejects one status code; nothing else filters this default
            // search, and false is passed to the base search as in the PO line popup.
            DBOperativeCollection opList = new DBOperativeCollection();
            const string ASSEMBLY = "Inventory.MaterialsManagement";
            opList.Add( new IDOperativeByCommonID( ASSEMBLY, "LineItemSingle.Status", ComparisonOperator.NotEqual, "M" ) );
            opList.Add( new IDOperativeByCommonID( ASSEMBLY, "LineItemSingle.Status", ComparisonOperator.NotEqual, "C" ) );
            opList.Add( new IDOperativeByCommonID( ASSEMBLY, "LineItemSingle.Status", ComparisonOperator.NotEqual, "I" ) );
            opList.Add( new IDOperativeByCommonID( ASSEMBLY, "LineItemSingle.Status", ComparisonOperator.NotEqual, "S" ) );
            return base.PerformSearch( opList, false );
        }
        #endregion
        #region PUBLIC
        public Result OnSelect()
        {
            Result result = Result.Success;
            // A missing grid or a value that is not a GridState leaves the popup open and returns
            // success without a message.
            GridState grid = GetControlValueContaining( "gdSearch" ) as GridState;	// gets the state of the search grid
            if( grid != null )
            {
                if( grid.SelectedRows.Count > 0 )
                {	// The user selected a row
                    GridState.GridRow gridRow = grid.SelectedRows[ 0 ]; // the selected row
                    // Cells are found by internal column ID rather than position, so reordering
                    // grid columns does not change which values are returned; both must be boxed
                    // ints for the casts to succeed.
                    int iRequisitionNumber = ( int )( gridRow.Cells.GetByInternalColumnID( "RequisitionKey" ).Value );
                    int iRequisitionLineNumber = ( int )( gridRow.Cells.GetByInternalColumnID( "LineItem" ).Value );
                    // Only the first selected row is used, and the requisition number comes before
                    // the line number.
                    CloseModalView( false, iRequisitionNumber, iRequisitionLineNumber );
                }
                else
                {
                    OpenMessageBox( "Select a row from the grid." );
                }
            }
            return result;
        }
        /// <summary>
        /// Calls the Part popup for inventory Master 
        /// </summary>
        /// <returns></returns>
        public Result OpenPartPopup()
        {
            string sPartNo = GetControlValueContaining( "ebPartNumber" ).ToString();
            return CallChildApplet( "Welririx.Inventory.Setup.PartPopupApplet", new EventDelegate( this.PartPopupClosed ), sPartNo );
        }
        public Result PartPopupClosed( params object[] info )
        {
            Result result = Result.Success;
            // Same rule as in the PO line popup: a null or empty array, or a bool first value,
            // leaves ebPartNumber unchanged.
            if( info != null && info.Length > 0 && !( info[ 0 ] is bool ) )
            {
                string sPartNumber = info[ 0 ].ToString();
                result = SetControlValue( "ebPartNumber", sPartNumber );
            }
            return result;
        }
        public Result OnPopupGroupProject()
        {
            Result result = Result.Success;

            // Converter.CastToInt turns the group project box's current value into the number
            // passed to the lookup, placed between the flags true, false and false.
            int iGroupProjectNumber = Converter.CastToInt( GetControlValueContaining( "ebGroupProject" ) );
            result = CallChildApplet( "Welririx.WorkManagement.GroupProjectLookupApplet", new EventDelegate( BackFromGroupProjectPopup ), true, false, iGroupProjectNumber, false );

            return result;
        }

        public Result BackFromGroupProjectPopup( params object[] info )
        {
            Result result = Result.Success;

            // Only a GridState first argument with a non-null SelectedKey changes ebGroupProject;
            // the Result of SetControlValueContaining is not kept, so this always returns success.
            if( ( info != null ) && ( info.Length > 0 ) && ( info[ 0 ] is GridState ) )
            {
                GridState grid = info[ 0 ] as GridState;

                if( grid.SelectedKey != null )
                {
                    string sGpNumber = grid.SelectedKey.ToString();
                    SetControlValueContaining( "ebGroupProject", sGpNumber );
                }
            }

            return result;
        }
        public Result OnWorkOrderPopup()
        {
            Result result = Result.Success;
            // Opens the work order popup with no starting value, unlike the group project and
            // service request lookups.
            result += CallChildApplet( "Welririx.WorkManagement.WorkOrderPopupApplet", new EventDelegate( this.WorkOrderPopupClosed ) );
            return result;
        }
        public Result WorkOrderPopupClosed( params object[] parameters )
        {
            Result result = Result.Success;

            if( ( parameters != null ) && ( parameters.Length > 0 ) && ( parameters[ 0 ] is GridState ) )
            {
                GridState grid = ( GridState )parameters[ 0 ];
                // Reads WorkOrderKey from the first selected row of the returned grid and converts
                // it to text; the grid must contain at least one selected row for this index to
                // work.
                string sWorkOrderNumber = Converter.CastToString( grid.SelectedRows[ 0 ].Cells.GetByInternalColumnID( "WorkOrderKey" ).Value );
                result += SetControlValueContaining( "ebWorkOrder", sWorkOrderNumber );
            }
            return result;
        }

        public Result OnPopupServiceRequest()
        {
            Result result = Result.Success;

            // Same pattern as the group project lookup: the box value goes in as an int, and
            // BackFromServiceRequestPopup writes the returned SelectedKey back into
            // ebServiceRequest.
            int iServiceRequestNumber = Converter.CastToInt( GetControlValueContaining( "ebServiceRequest" ) );
            result = CallChildApplet( "Welririx.CRM.SRLookupApplet", new EventDelegate( BackFromServiceRequestPopup ), true, false, iServiceRequestNumber, false );

            return result;
        }

        public Result BackFromServiceRequestPopup( params object[] info )
        {
            Result result = Result.Success;

            if( ( info != null ) && ( info.Length > 0 ) && ( info[ 0 ] is GridState ) )
            {
                GridState grid = info[ 0 ] as GridState;

                if( grid.SelectedKey != null )
                {
                    string sSrNumber = grid.SelectedKey.ToString();
                    SetControlValueContaining( "ebServiceRequest", sSrNumber );
                }
            }

            return result;
        }
        #endregion
    }
}
