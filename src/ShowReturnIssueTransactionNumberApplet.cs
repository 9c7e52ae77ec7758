using System;
using System.Linq;
using Welririx.Search;
using Welririx.Search.Search;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Exceptions;
using Welririx.Core.Utilities;
using Welririx.Core.Business;
using Welririx.Core.Business.InternalPluginServices;
using Welririx.Core.Business.BusinessProcesses;
using Welririx.Core.Business.OtherLibraryServices;
using Welririx.UI.Web;
using Welririx.UI.Web.Handlers;
using Welririx.UI.Web.Events;
using UI = Welririx.UI.Web.Controls;
using Web = System.Web;
using WebControls = System.Web.UI.WebControls;

namespace Welririx.Inventory.Transactions
{
    #region ShowReturnIssueTransactionNumberApplet
    /// <summary>
    /// This class provides the backing for the ShowReturnIssueTransactionNumberLookup page.
    /// </summary>
    /// <remarks>
    /// 
    /// <para>
    /// <b>SearchApplet</b> This applet is responsible for querying the IssueTransaction and displaying they Return Issue Transaction Number.
    /// </para>
    /// 
    /// <para>
    /// Base Class:<br />
    /// Welririx.Search.SearchApplet
    /// </para>
    /// <para>
    /// Primary Search Table(s):<br />
    /// IssueTransaction
    /// </para>
    /// <para>
    /// Control(s) Table(s):<br />
    /// ShowReturnIssueTransactionNumberLookup
    /// </para>
    /// 
    /// </remarks>
    public class ShowReturnIssueTransactionNumberApplet : SearchApplet
    {

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ShowReturnIssueTransactionNumberApplet()
            : base()
        { }

        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// Sets the applet to its default state using the ShowReturnIssueTransactionNumberLookup page.
        /// </summary>
        public override Result InitView()
        {
            // The same InitView(bool, bool, string) overload sets the page for the other lookups
            // in this namespace.
            return this.InitView(true, true, this.PagePath + "/ShowReturnIssueTransactionNumberLookup.ascx");
        }


        /// <summary>
        /// Sets the applet to its default state with the given search values.
        /// </summary>
        /// <param name="stockarea">Current stock area values.</param>
        /// <param name="stocklocation">Current Stock Location values.</param>
        /// <param name="partnumber">Current Part Number values.</param>
        /// <param name="title">Title of applet window</param>
        /// <param name="isComingFromResourceUsage">A flag to check if the user is coming from Resource Usage screen.</param>
        /// <returns>Result</returns>
        public Result InitView(string stockarea, string stocklocation, string partnumber, string title, bool isComingFromResourceUsage)
        {
            Result result = Result.Success;
            DefaultTitle = title;
            // All four values go into state before InitView, because InitialLoad reads them back;
            // CleanUpStateSettings clears the same four keys.
            SaveStateValue("StockArea", stockarea);
            SaveStateValue("StockLocation", stocklocation);
            SaveStateValue("PartNumber", partnumber);
            // InitialLoad casts this value to bool, so this overload is the way into the applet
            // that sets it.
            SaveStateValue("FromResourceUsage", isComingFromResourceUsage);
            result = InitView();
            return result;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// This method will do the initial load for the form, filling the search fields from the saved values.
        /// </summary>
        /// <returns></returns>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            string stockArea = GetStateValue("StockArea") as string;
            result = SetControlValue("SearchEdit_ebStockArea", stockArea);

            string stockLocation = GetStateValue("StockLocation") as string;
            result = SetControlValue("SearchEdit_ebLocationName", stockLocation);

            string partNumber = GetStateValue("PartNumber") as string;
            result = SetControlValue("SearchEdit_ebPartNumber", partNumber);

            // The part box is enabled only when the caller is not Resource Usage; otherwise it
            // keeps the state the page gives it.
            bool isComingFromResourceUsage = (bool)GetStateValue("FromResourceUsage");
            if (!isComingFromResourceUsage)
            {
                // enable the Part Number field
                UI.Web.Controls.EditBox ebPartNoCntrl = FindControl("SearchEdit_ebPartNumber") as UI.Web.Controls.EditBox;
                if (null != ebPartNoCntrl)
                {
                    ebPartNoCntrl.Enabled = true;
                }
            }

            // The edit boxes are filled before the base load, so it sees the values from state.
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

            try
            {
                IIssueTransactionCollection oIssueTransactionTC;
                // The collection is loaded with the same criteria below, and the base search runs
                // only if that load succeeds.
                oIssueTransactionTC = (IIssueTransactionCollection)ServerApplication.NewComponent("Welririx.Inventory.IssueTransactionCollection", null, CurrentUser);

                // The wheres passed in are not used; the criteria are rebuilt each time from state
                // and the edit boxes.
                wheres = new DBOperativeCollection();
                string stockArea = GetStateValue("StockArea") as string;
                string stockLocation = GetStateValue("StockLocation") as string;
                string stockPart = GetStateValue("PartNumber") as string;
                // When a decorated control name is found, what the user typed replaces the value
                // saved in state.
                String decoratedstrEbStockArea = GetDecoratedName("ebStockArea");
                if (null != decoratedstrEbStockArea)
                {
                    stockArea = GetControlValue(decoratedstrEbStockArea) as string;
                }
                String decoratedstrLocName = GetDecoratedName("ebLocationName");
                if (null != decoratedstrLocName)
                {
                    stockLocation = GetControlValue(decoratedstrLocName) as string;
                }
                String decoratedstrPart = GetDecoratedName("ebPartNumber");
                if (decoratedstrPart != null)
                {
                    stockPart = GetControlValue(decoratedstrPart) as string;
                }

                String trimLocation = stockLocation.Trim();

                // A non-blank location selects the criteria that go through the transaction's
                // StockInformation record, including its IsDeleted flag and its location name.
                if (trimLocation.Length > 0)
                {
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
                    // Area, part and location use Like, so a value holding a wildcard widens the
                    // match.
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.StockInformation.StockArea.StockArea", ComparisonOperator.Like, stockArea));
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.StockInformation.Part.PartNumber", ComparisonOperator.Like, stockPart));
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.StockInformation.StockLocation.LocationName", ComparisonOperator.Like, stockLocation));
                    // Only transactions with an actual issue quantity above zero are listed.
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.ActualIssueQuantity", ComparisonOperator.GreaterThan, 0));
                }
                else
                {
                    // With a blank location, area and part are read from the issue transaction's
                    // own StockArea and Part rather than through StockInformation.
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.StockArea.StockArea", ComparisonOperator.Like, stockArea));
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.Part.PartNumber", ComparisonOperator.Like, stockPart));
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.StockInformation.StockLocation.LocationName", ComparisonOperator.Like, " "));
                    wheres.Add(new IDOperativeByCommonID("Inventory", "IssueTransaction.ActualIssueQuantity", ComparisonOperator.GreaterThan, 0));

                }

                // The base search is skipped if this load fails, and its result is returned
                // instead.
                result += oIssueTransactionTC.Load(wheres);

                if (result.IsSuccess)
                {
                    //
                    // Just call the base PerformSearch()
                    //
                    result = base.PerformSearch(wheres, substitute);

                }

            }
            catch (Exception sysException)
            {
                // An exception is shown in an error box rather than passed to the caller.
                base.OpenErrorBox(sysException);
            }

            return result;
        }

        /// <summary>
        /// Clear user session.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            
            // These are the keys saved by the five-argument InitView.
            ClearStateValue("StockArea");
            ClearStateValue("StockLocation");
            ClearStateValue("PartNumber");
            ClearStateValue("FromResourceUsage");
        }
        #endregion

        #region Methods

        #region StockArea Popup

        /// <summary>
        /// Open the Stock Area popup
        /// </summary>
        public Result OpenStockAreaPopup()
        {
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
            // The part popup opens with the value of the control that raised the event.
            string partNumber = GetControlValueContaining(VContext.SourceID).ToString();
            return CallChildApplet("Welririx.Inventory.Setup.PartPopupApplet", new EventDelegate(PartPopupClosed), partNumber);
        }
        /// <summary>
        /// Callback method for Part Popup.
        /// </summary>
        /// <param name="info">contains the information passed by the Popup applet.</param>
        public Result PartPopupClosed(params object[] info)
        {
            Result result = Result.Success;
            if (info != null && info.Length > 0)
            {
                // A bool first value leaves both part controls unchanged.
                if (!(info[0] is bool))
                {
                    string partNumber = info[0].ToString();
                    string partDesc = "";
                    IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    if (part != null)
                    {
                        part.PartNumber = partNumber;
                        result += part.Load();
                        // The description is kept only when the load succeeded and found a row;
                        // otherwise the description box is set to an empty string.
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            partDesc = part.Description;
                        }
                    }

                    //Set Control Values:
                    result += SetControlValue("ebPartNumber", partNumber);
                    result += SetControlValue("ebPartDescription", partDesc);

                }
            }

            return result;
        }
        #endregion

        #endregion
    }
    #endregion
}
