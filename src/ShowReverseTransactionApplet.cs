using Welririx.Search;
using Welririx.Search.Search;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Exceptions;
using Welririx.Core.Utilities;
using Welririx.Core.Business;
using Welririx.Core.Business.InternalPluginServices;
using Welririx.Core.Business.BusinessProcesses;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using UI = Welririx.UI.Web.Controls;
using Web = System.Web;
using WebControls = System.Web.UI.WebControls;
using Welririx.UI.Web.Handlers;
using Welririx.Core.Business.OtherLibraryServices;

namespace Welririx.Inventory.Transactions
{
    #region ShowReverseTransactionApplet
    /// <summary>
    /// This class provides the backing for the ShowReverseTransactionLookup page.
    /// </summary>
    /// <remarks>
    /// 
    /// <para>
    /// <b>SearchApplet</b> This applet lists the transactions of a given type that can be reversed.
    /// </para>
    /// 
    /// <para>
    /// Base Class:<br />
    /// Welririx.Search.SearchApplet
    /// </para>
    /// <para>
    /// Primary Search Table(s):<br />
    /// TransactionListing
    /// </para>
    /// 
    /// </remarks>
    public class ShowReverseTransactionApplet : SearchApplet
    {

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ShowReverseTransactionApplet()
            : base()
        { }

        #endregion

        #region Public Methods and Properties
        /// <summary>
        /// Sets the applet to its default state using the ShowReverseTransactionLookup page.
        /// </summary>
        public override Result InitView()
        {
            //
            // Set the page to the ascx name
            //
            return this.InitView(true, true, this.PagePath + "/ShowReverseTransactionLookup.ascx");
        }

        /// <summary>
        /// Sets the applet to its default state for the given transaction type.
        /// </summary>
        /// <param name="ReverseType">The type possibilities: Issue, Inventory, IssueReturn</param>
        /// <param name="Title">Title of applet window</param>
        /// <returns>Result</returns>
        public Result InitView(string ReverseType, string Title)
        {
            Result result = Result.Success;
            DefaultTitle = Title;
            // ReverseType is the only value this applet keeps in state, and CleanUpStateSettings
            // clears it.
            SaveStateValue("ReverseType", ReverseType);

            result = InitView();
            return result;
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// This method will do the initial load for the form.
        /// </summary>
        /// <returns></returns>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            //
            // default initial load
            //
            result = base.InitialLoad();

            return result;

        }


        /// <summary>
        /// PerformSearch Method
        /// </summary>
        /// <param name="wheres">Where conditions</param>
        /// <param name="substitute">Substitute</param>
        /// <returns>Result</returns>
        protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Result result = Result.Success;

            // The type comes from state, so InitView(string, string) must have run before a
            // search.
            string reverseType = GetStateValue("ReverseType").ToString();

            //
            // retrieve default where 
            // in this case, all records - no where is built ...
            //
            if (wheres == null)
                wheres = new DBOperativeCollection();
            //
            // Applies only to a specific type
            //
            if (reverseType != null && reverseType.Length > 0)
            {
                // Like is used, so a type value holding a wildcard matches more than one
                // transaction type.
                wheres.Add(new IDOperativeByCommonID("Inventory", "TransactionListing.TransactionType", ComparisonOperator.Like, reverseType));
            }

            //
            // Just call the base PerformSearch()
            //
            result = base.PerformSearch(wheres, substitute);
            return result;
        }

        /// <summary>
        /// Clears the state values saved by this applet.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("ReverseType");

        }
        #endregion

        #region Methods
        #region StockArea Popup

        /// <summary>
        /// Open the Stock Area popup
        /// </summary>
        public Result OpenStockAreaPopup()
        {
            // The popup opens with the current stock area from the edit box whose name contains
            // ebStockArea.
            string stockArea = GetControlValueContaining("ebStockArea").ToString();
            return CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", new EventDelegate(StockAreaPopupClosed), true, stockArea);
        }

        /// <summary>
        /// Callback method for StockArea Popup.
        /// </summary>
        /// <param name="info">contains the information passed by the Popup applet.</param>
        public Result StockAreaPopupClosed(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0)
            {
                // A bool first value is not read as a stock area, and the control is left
                // unchanged.
                if (!(info[0] is bool))
                {
                    string stockArea = info[0].ToString();
                    // The chosen area goes into the control whose ID is VContext.SourceID.
                    result = SetControlValue(VContext.SourceID, stockArea);
                }
            }

            return result;
        }
        #endregion

        #region Part Number Popup

        /// <summary>
        /// Opens the popup applet to allow the user to select a Part
        /// </summary>
        public Result OpenPartPopup()
        {
            string partNumber = GetControlValueContaining(VContext.SourceID).ToString();
            return CallChildApplet("Welririx.Inventory.Setup.PartPopupApplet", new EventDelegate(PartPopupClosed), partNumber);
        }
        /// <summary>
        /// Callback method for Part Popup.
        /// </summary>
        /// <param name="parameters">contains the information passed by the Popup applet.</param>
        public Result PartPopupClosed(params object[] parameters)
        {
            Result result = Result.Success;
            if (parameters != null && parameters.Length > 0)
            {
                // A bool first value leaves both part controls unchanged.
                if (!(parameters[0] is bool))
                {
                    string partNumber = parameters[0].ToString();
                    string partDesc = "";
                    IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    if (part != null)
                    {
                        part.PartNumber = partNumber;
                        result += part.Load();
                        // The description is kept only when the load succeeded and found a row;
                        // otherwise it is set to an empty string.
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            partDesc = part.Description;
                        }
                    }

                    //Set Control Values:
                    result = SetControlValueContaining("ebPartNumber", partNumber);
                    result = SetControlValueContaining("ebPartDescription", partDesc);

                }
            }

            return result;
        }
        #endregion

        #region Stock Location Popup

        /// <summary>
        /// Open the popup applet to allow the user to select a stock location
        /// </summary>
        public Result StockLocationPopup()
        {
            Result result = Result.Success;

            // The location popup is called with no current value to start from.
            result += CallChildApplet("Welririx.Inventory.Setup.LocationPopupApplet", new EventDelegate(ReturnFromStockLocationPopup), true);

            return result;
        }

        /// <summary>
        /// Callback method for Stock Location Popup.
        /// </summary>
        /// <param name="parameters">contains the information passed by the Popup applet.</param>
        public Result ReturnFromStockLocationPopup(params object[] parameters)
        {
            Result result = Result.Success;

            if (parameters != null && parameters.Length > 0)
            {
                // A bool first value leaves the location box unchanged.
                if (!(parameters[0] is bool))
                {

                    string locName = parameters[0].ToString();
                    // The decorated name is used because the edit box's full ID carries a prefix.
                    string dname = GetDecoratedName("ebLocationName");
                    result += SetControlValue(dname, locName);

                }
            }

            return result;
        }
        #endregion


        #endregion
    }
    #endregion
}
