/*
 * Runs a transaction search screen built on SearchApplet. InitView loads the
 * TransactionLookup.ascx control and may store a requested transaction type. SetDefaultValues
 * saves a load flag and registers a TransactionListing component, and InitialLoad reads that flag
 * to fill the transaction-type drop-down from TransactionType.config. PerformSearch turns the
 * stock area and location name fields into filter groups for the base search. LoadGridData
 * rewrites each result row, replacing type codes with display text and location keys with location
 * names. The popup methods open child applets and copy the returned value into an edit box, and
 * CleanUpStateSettings clears both state keys.
 */
using System;
using System.Collections;
using System.Xml;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using System.Data;
using Welririx.UI.Web.Controls;
using Welririx.Security.Authentication;
using System.Xml.Serialization;
using System.Xml.XPath;
using Welririx.Logging;
using Welririx.Inventory;
using Welririx.Files;
using Welririx.UI.Web.Events;

using Welririx.Search;

using Welririx.UI.Web;

namespace Welririx.Inventory.Transactions
{
    public class TransactionLookupApplet : SearchApplet
    {
        
        /// <summary>
        /// Key under which the listing component is stored in CompList; SetDefaultValues checks it
        /// so that a second component is not added.
        /// </summary>
        private const string m_TRANSACTIONLISTING = "TransactionListing";

        /// <summary>
        /// State key for the flag that SetDefaultValues saves and InitialLoad unboxes to bool; if
        /// the flag is missing, the cast throws and InitialLoad's catch reports it through
        /// OpenErrorBox.
        /// </summary>
        private const string m_TransactionType_Load = "TransactionTypeLoad";

        /// <summary>
        /// Static, so every instance in the application domain shares one data source over
        /// TransactionType.config. InitialLoad creates it on first use, and until then
        /// GetCorrespondingText returns null for every code.
        /// </summary>
        private static DDSTransactionType m_TRANSACTIONTYPE;

#region Constructors
		public TransactionLookupApplet() { }
#endregion

#region Handling Events
	
	#region InitView
		public override Result InitView()
		{
			return base.InitView(false, PagePath + "/TransactionLookup.ascx");
		}

        /// <summary>
        /// Besides loading the control, stores TranType under "TransactionType" so InitialLoad can
        /// use it as the drop-down default; the value is stored even when the base call fails.
        /// </summary>
        public override Result InitView(object TranType)
        {
            Result result = Result.Success;
            result = base.InitView(false, PagePath + "/TransactionLookup.ascx");
            SaveStateValue("TransactionType", TranType);
            return result;
        }
	#endregion

	#region InitialLoad
	protected override Result InitialLoad()
		{
			Result result = Result.Success;
			try{
                result = base.InitialLoad();
				if (result.IsSuccess) {
                    // This unboxes the flag, so a missing value throws here instead of being read
                    // as false.
                    bool loadTransTypes = (bool)GetStateValue(m_TransactionType_Load);
                    if (loadTransTypes == true)
                    {
                        if (m_TRANSACTIONTYPE == null)
                        {
                            // Built once with the config file under the server path; every later
                            // load reuses this instance.
                            m_TRANSACTIONTYPE = new DDSTransactionType { FileName = ServerApplication.Path + "\\TransactionType.config" };
                        }
                        if (m_TRANSACTIONTYPE != null)
                        {
                            // The combo is looked up by ID at run time rather than through a
                            // designer field.
                            DropDownBox ddlTransType = (DropDownBox)FindControl("SearchCombo_DDBTransactionType");
                            XmlTextReader reader = null;
                            result = m_TRANSACTIONTYPE.GetData(out reader);

                            if (result.IsSuccess)
                            {
                                // Reads one flat run of entries from the reader that GetData
                                // returns and stops at EOF or at the first end element. Each entry
                                // adds an item built from its display and val attributes.
                                while (!reader.EOF && reader.NodeType != XmlNodeType.EndElement)
                                {
                                    ddlTransType.Items.Add(new DropDownItem(reader.GetAttribute("display"), reader.GetAttribute("val"), null));
                                    // The default is decided entry by entry, so the last entry
                                    // wins. With entry A marked default="True", then entry B, and
                                    // a stored type X, the default is A after the first pass and X
                                    // after the second.
                                    if (reader.GetAttribute("default") == "True")
                                    {
                                        ddlTransType.DefaultValue = reader.GetAttribute("val");
                                    }
                                    else if (GetStateValue("TransactionType") != null)
                                    {
                                        ddlTransType.DefaultValue = GetStateValue("TransactionType").ToString();
                                    }
                                    
                                    // Moves to the next node; the loop condition depends on this,
                                    // so without it the loop would never end.
                                    reader.Read();
                                }
                                // The reader is closed only on the success path; when GetData
                                // fails, no items are added and its failed result is returned.
                                reader.Close();
                            }
                        }
                    }
				}
			}catch(Exception ex){
				// Exceptions are shown to the user instead of being returned, so the caller may
				// still receive the last assigned result, which can be Success.
				OpenErrorBox(ex);
			}
			return result;
		}

		#endregion
        #region SetDefaultValues
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            try
            {
                result = base.SetDefaultValues();
                // Saved before the base result is checked, so the flag is set even when the base
                // defaults fail.
                SaveStateValue(m_TransactionType_Load, true);
                // Adds the listing component only when CompList holds none under this key, so
                // repeated calls keep the first one.
                if (result.IsSuccess && CompList.GetByID(m_TRANSACTIONLISTING) == null)
                {

                    // If the factory returns null, nothing is registered and the base result is
                    // still returned.
                    ITransactionListing o_TRANSCTN =
                        (ITransactionListing)ServerApplication.NewComponent("Welririx.Inventory.TransactionListing", null, CurrentUser);
                    if (o_TRANSCTN != null)
                    {
                        CompList.Add(o_TRANSCTN, m_TRANSACTIONLISTING);
                        o_TRANSCTN.AddedBy = CurrentUser.Employee.ToString();
                        o_TRANSCTN.AddedDateTime = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the cast or the factory, becomes error 30107
                // instead of propagating.
                result = new Result(30107L,
                    ResultSeverity.Error,
                    "Error Initializing view in transaction lookup applet",
                    ex);
            }
            return result;
        }
        #endregion
        #region CleanUpStateSettings
        protected override void CleanUpStateSettings()
        {
            // Clearing both keys means the next InitView starts without a preset type, and
            // SetDefaultValues must save the flag again before InitialLoad runs.
            base.CleanUpStateSettings();

            ClearStateValue("TransactionType");
            ClearStateValue(m_TransactionType_Load);
        }

        #endregion
    #endregion
    #region Overriden Grid Search Applet methods
        /// <summary>
        /// Builds the where-conditions and hands them to PerformSearchAddingWhereOps. Each filled
        /// field becomes a nested group whose members are OR-ed together and which joins the other
        /// conditions with AND. For example, stock area A1 matches a transaction whose source or
        /// destination stock area is like A1.
        /// </summary>
        public override Result PerformSearch()
        {
            Result result = Result.Success;
            String entity = "Inventory";

            DBOperativeCollection o_searchCollection = new DBOperativeCollection();
            DBOperativeCollection o_StkAreaOpCol = new DBOperativeCollection();
            DBOperativeCollection o_StkLocOpCol = new DBOperativeCollection();

            string stockArea = (GetControlValContaining("ebStockArea")).ToString();
            // Only the empty string is skipped, so a value made of spaces still adds a filter.
            if (stockArea != "")
            {
                o_StkAreaOpCol.Add(new IDOperativeByCommonID(entity, "TransactionListing.StockArea.StockArea", ComparisonOperator.Like, stockArea));
                o_StkAreaOpCol.Add(new IDOperativeByCommonID(entity, "TransactionListing.DestinationStockArea.StockArea", ComparisonOperator.Like, stockArea));
                o_searchCollection.Add(new IDOpNestCollection(o_StkAreaOpCol, Concatinator.Or, Concatinator.And));
            }

            string locName = "";
            if ((GetControlValContaining("ebLocationName")).ToString() != "")
            {
                locName = (GetControlValContaining("ebLocationName")).ToString();
            }

            // Whitespace-only location names are ignored here, unlike the stock area check above.
            if (!string.IsNullOrWhiteSpace(locName))
            {
                IStockLocationCollection o_StkLocColl = (IStockLocationCollection)NewComponent("Welririx.Inventory.StockLocationCollection");
                DBOperativeCollection o_StkLocOperativeCol = new DBOperativeCollection();
                // Location names are resolved first: the code loads the locations whose name
                // starts with the text, and their keys then filter transactions by source or
                // destination location.
                o_StkLocOperativeCol.AddSearch(new IDOperativeByCommonID(entity, "StockLocation.LocationName", ComparisonOperator.StartsWith, locName));
                result += o_StkLocColl.Load(o_StkLocOperativeCol);
                ArrayList o_StkLocKeys = new ArrayList();
                if (result.IsSuccess)
                {
                    // When no location matches, no transaction can match. The grid is cleared,
                    // auto paging is turned off, the grid is refreshed and the search is skipped;
                    // if the grid has no data yet, the method just returns.
                    if (o_StkLocColl.Count == 0)
                    {
                        GridState gsData = GetControlValue<GridState>(GetGridName());
                        if (gsData.Data != null)
                        {
                            gsData.ClearData();
                            IPager o_dsPager = gsData.DataSource as IPager;
                            if (o_dsPager != null)
                            {
                                o_dsPager.DisableAutoPage();
                            }
                            return gsData.Refresh(true);
                        }
                        else
                        {
                            return result;
                        }
                    }
                    else
                    {
                        foreach (IStockLocation o_StkLoc in o_StkLocColl)
                        {
                            o_StkLocKeys.Add(o_StkLoc.StockLocationKey);
                        }
                        // In compares against the collected keys; for example, names matching keys
                        // 4 and 9 keep transactions whose source or destination location is 4 or
                        // 9.
                        o_StkLocOpCol.Add(new IDOperativeByCommonID(entity, "TransactionListing.StockInformation.StockLocation.StockLocationKey", ComparisonOperator.In, o_StkLocKeys));
                        o_StkLocOpCol.Add(new IDOperativeByCommonID(entity, "TransactionListing.DestinationStockInformation.StockLocation.StockLocationKey", ComparisonOperator.In, o_StkLocKeys));
                        o_searchCollection.Add(new IDOpNestCollection(o_StkLocOpCol, Concatinator.Or, Concatinator.And));
                    }
                }
            }

            // If loading the locations failed, the location filter is left out but the search
            // still runs, and the failure stays in the returned result.
            result += PerformSearchAddingWhereOps(o_searchCollection);

            return result;
        }

        /// <summary>
        /// Rewrites each row in place before the base binds the table. TRNTYPE receives its display
        /// text, and SRCBGTNO and DSTBGTNO receive the names of the locations keyed by STKLOCKEY
        /// and STKLOCKEY1.
        /// </summary>
        protected override Result LoadGridData(DataTablePager LookupData, GridState gridState)
        {
            Result result = Result.Success;

            string TransType = null;
            string TransTypeValue = null;
            int SourceStockLoc = 0, DestinStockLoc = 0;

            foreach (DataRow o_Row in LookupData.Rows)
            {
                TransType = o_Row["TRNTYPE"].ToString();
                // Each row rescans the config file; a code with no matching entry yields null.
                TransTypeValue = GetCorrespondingText(TransType);
                o_Row["TRNTYPE"] = TransTypeValue;

                SourceStockLoc = Convert.ToInt32(o_Row["STKLOCKEY"].ToString());
                // Keys of 1 or less count as no location and give an empty name. Larger keys are
                // loaded one row at a time, and a failed load leaves the column unchanged.
                if (SourceStockLoc > 1)
                {
                    IStockLocation o_SourceStockLocObj = (IStockLocation)NewComponent("Welririx.Inventory.StockLocation");
                    o_SourceStockLocObj.StockLocationKey = SourceStockLoc;
                    Result sourceResult = o_SourceStockLocObj.LoadByKey();
                    result += sourceResult;
                    if (sourceResult.IsSuccess)
                    {
                        o_Row["SRCBGTNO"] = o_SourceStockLocObj.LocationName;
                    }
                }
                else
                {
                    o_Row["SRCBGTNO"] = "";
                }

                // The destination follows the same rule: keys above 1 are looked up, and all other
                // keys blank the column.
                DestinStockLoc = Convert.ToInt32(o_Row["STKLOCKEY1"].ToString());
                if (DestinStockLoc > 1)
                {
                    IStockLocation o_DestinStockLocObj = (IStockLocation)NewComponent("Welririx.Inventory.StockLocation");
                    o_DestinStockLocObj.StockLocationKey = DestinStockLoc;
                    Result destinResult = o_DestinStockLocObj.LoadByKey();
                    result += destinResult;
                    if (destinResult.IsSuccess)
                    {
                        o_Row["DSTBGTNO"] = o_DestinStockLocObj.LocationName;
                    }
                }
                else
                    o_Row["DSTBGTNO"] = "";
             }

            // Only the base result is returned, so failures added from the location loads above do
            // not reach the caller.
            result = base.LoadGridData(LookupData, gridState);
            return result;
        }

        /// <summary>
        /// Scans every entry of the shared config on each call and keeps the display text of the
        /// last entry whose val equals the code; an entry with val X and display Y gives Y for X.
        /// Returns null when the data source was never created, when no entry matches, or when
        /// GetData fails, and the last case also opens an error box.
        /// </summary>
        public string GetCorrespondingText(string TranTypeValue)
        {
            Result result = Result.Success;
            string TranTypeText = null;
            if (m_TRANSACTIONTYPE != null)
            {
                XmlTextReader reader = null;
                result = m_TRANSACTIONTYPE.GetData(out reader);

                if (result.IsSuccess)
                {
                    while (!reader.EOF && reader.NodeType != XmlNodeType.EndElement)
                    {
                        if (reader.GetAttribute("val") == TranTypeValue)
                        {
                            TranTypeText = reader.GetAttribute("display");
                            
                        }
                        reader.Read();
                    }
                    reader.Close();
                }
                else
                {
                    OpenErrorBox(result);
                }
            }

            return TranTypeText;
        }

    #endregion

        /// <summary>
        /// Passes the SourceID control's current value to the part popup; ReturnFromPartPopup
        /// handles what the popup sends back.
        /// </summary>
        public Result OpenPartPopup()
        {
            string sourceKey = (GetControlValueContaining(VContext.SourceID)).ToString();
            return CallChildApplet(ApplicationControl.PartPopup.ControllerClassName, new EventDelegate(this.ReturnFromPartPopup), sourceKey);
        }

        /// <summary>
        /// No parameters, or a bool first parameter, leaves the part number unchanged; any other
        /// value is written as text into the decorated ebPartNumber box.
        /// </summary>
        public Result ReturnFromPartPopup(params object[] parameters)
        {
            Result result = Result.Success;
            if (parameters != null && parameters.Length > 0 && !(parameters[0] is bool))
            {

                string strPartValue = parameters[0].ToString();
                string part = GetDecoratedName("ebPartNumber");
                result += SetControlValue(part, strPartValue);
            }
            return result;
        }

            /// <summary>
            /// Starts the stock area popup with the field's current text, and
            /// ReturnFromStockAreaPopup writes the choice back.
            /// </summary>
            public Result OpenStockAreaPopup()
        {
            Object obj = GetControlValueContaining("ebStockArea");
            return CallChildApplet(ApplicationControl.StockAreaPopup.ControllerClassName,
                new EventDelegate(ReturnFromStockAreaPopup),
                new object[] { Converter.CastToString(obj) });
        }

        /// <summary>
        /// Follows the same rule as the part return: a bool or a missing value changes nothing.
        /// </summary>
        public Result ReturnFromStockAreaPopup(params Object[] parameters)
        {
            Result result = Result.Success;
            if (parameters != null && parameters.Length > 0 && !(parameters[0] is bool))
            {
                string val = parameters[0].ToString();
                string stArea = GetDecoratedName("ebStockArea");
                result += SetControlValue(stArea, val);
            }
            return result;
        }

        /// <summary>
        /// Unlike the other popups, the location popup receives no starting value.
        /// </summary>
        public Result StockLocationPopup()
        {
            Result result = Result.Success;
            result += CallChildApplet("Welririx.Inventory.Setup.LocationPopupApplet", new EventDelegate(this.ReturnFromStockLocationPopup));
            return result;
        }

        /// <summary>
        /// A non-bool first value becomes the new location name, which PerformSearch then matches
        /// as a name prefix.
        /// </summary>
        public Result ReturnFromStockLocationPopup(params object[] parameters)
        {
            Result result = Result.Success;
            if (parameters != null && parameters.Length > 0 && !(parameters[0] is bool))
            {
                string val = parameters[0].ToString();
                string strLocName = GetDecoratedName("ebLocationName");
                result += SetControlValue(strLocName, val);
            }
            return result;
        }
    }
}
