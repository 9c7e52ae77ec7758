/*
 * Serial and lot search screen built on SearchApplet. InitView shows SerialLotSearch.ascx in the
 * page rather than in a popup. InitialLoad reads TransactionType.config into a static
 * DDSTransactionType and fills the SearchCombo_DDBTransactionType drop-down from it. PerformSearch
 * adds a term equating LotTransaction and TransactionListing transaction numbers plus a lot-key
 * bound, turns on distinct selection and runs the base search; LoadGridData then replaces each
 * row's TRNTYPE code with its display text from the same config. The part and stock-area popups
 * write the codes they return back into the matching edit boxes.
 */
using System;
using System.Xml;
using Welririx.Core;
using Welririx.Search;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    /// Summary description for SerialLotSearchApplet.
    /// </summary>
    public class SerialLotSearchApplet : SearchApplet
    {
        /// <summary>
        /// Static, so every instance in the process shares the last DDSTransactionType set by
        /// InitialLoad; until one is set, GetCorrespondingText returns null.
        /// </summary>
        private static DDSTransactionType m_TRANSACTIONTYPE;

        public override Result InitView()
        {
            // isPopup is false, so base.InitView saves MultiSelect as false and calls SetViewPage
            // with this .ascx instead of opening a modal window.
            return base.InitView(false, this.PagePath + "/SerializedLotTracked/SerialLotSearch.ascx");
        }

        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            // The drop-down is filled only when the base load succeeded; otherwise that failed
            // result is returned as is.
            if (result.IsSuccess)
            {
                DDSTransactionType pType = new DDSTransactionType();
                pType.FileName = ServerApplication.Path + "\\TransactionType.config";
                m_TRANSACTIONTYPE = pType;
                //populate the dropdownbox
                DropDownBox ddbTranType = (DropDownBox)this.FindControl("SearchCombo_DDBTransactionType");
                XmlTextReader myReader = null;
                // Each node the reader visits before the first end element becomes a drop-down
                // item, with its display attribute as text and its val attribute as value; a
                // failed GetData becomes the method's result.
                result = pType.GetData(out myReader);
                if (result.IsSuccess)
                {
                    while (!myReader.EOF && myReader.NodeType != XmlNodeType.EndElement)
                    {
                        ddbTranType.Items.Add(new DropDownItem(myReader.GetAttribute("display"), myReader.GetAttribute("val"), null));
                        // An item whose default attribute is exactly "True" becomes the default;
                        // for any other item a saved TransactionType state value, when present, is
                        // set instead, and later items overwrite earlier ones. Example: item A
                        // marked "True", then item B, with state value X: A sets A, B sets X, and
                        // X wins.
                        if (myReader.GetAttribute("default") == "True")
                        {
                            ddbTranType.DefaultValue = myReader.GetAttribute("val");
                        }
                        else if (GetStateValue("TransactionType") != null)
                        {
                            ddbTranType.DefaultValue = GetStateValue("TransactionType").ToString();
                        }
                        myReader.Read();
                    }
                    myReader.Close();
                }
            }
            return result;
        }

        protected override Result LoadGridData(Welririx.Core.Data.Paging.DataTablePager LookupData, GridState gridState)
        {
            Result result = Result.Success;
            //go thru the datatable and convert transtype values to text
            string curTransTypeValue = null;
            string curTranTypeName = null;

            // Every row's TRNTYPE is rewritten before the base method binds the data, and
            // GetCorrespondingText re-reads the config for each row, so the file is read once per
            // row.
            foreach (System.Data.DataRow curRow in LookupData.Rows)
            {
                curTransTypeValue = curRow["TRNTYPE"].ToString();
                curTranTypeName = GetCorrespondingText(curTransTypeValue);
                curRow["TRNTYPE"] = curTranTypeName;
            }

            result = base.LoadGridData(LookupData, gridState);
            return result;
        }

        public string GetCorrespondingText(string TranTypeValue)
        {
            Result result = Result.Success;
            string displayText = null;

            if (m_TRANSACTIONTYPE != null)
            {
                XmlTextReader myReader = null;
                result = m_TRANSACTIONTYPE.GetData(out myReader);
                // A failed read opens an error box, and the method returns null.
                if (result.IsSuccess)
                {
                    while (!myReader.EOF && myReader.NodeType != XmlNodeType.EndElement)
                    {
                        // The loop keeps reading after a match, so the last matching node wins;
                        // with no match, displayText stays null.
                        if (myReader.GetAttribute("val") == TranTypeValue)
                        {
                            displayText = myReader.GetAttribute("display");
                        }
                        myReader.Read();
                    }
                    myReader.Close();
                }
                else
                    OpenErrorBox(result);
            }
            return displayText;
        }

        public override Result PerformSearch()
        {
            Result returnResult = Result.Success;

            // The first operative compares LotTransaction.TransactionNumber with
            // TransactionListing.TransactionNumber, linking the two entities; the second keeps
            // only lot keys above 1, the same bound the base AddWhereCriteria puts on a component
            // key.
            Welririx.Core.Data.DBOperativeCollection additionalIDOperatives = new Welririx.Core.Data.DBOperativeCollection();
            //SQL for SerialLot on IDL
            // SELECT LotTransaction.TransactionNumber FROM LotTransaction IDL JOIN 
            // TransactionListing N ON T.TransactionNumber = N.TransactionNumber
            Welririx.Core.Data.IDOperativeByCommonID IDO_TranNo =
                new Welririx.Core.Data.IDOperativeByCommonID(
                    "Inventory",
                    "LotTransaction.TransactionNumber",
                    Welririx.Core.Data.ComparisonOperator.EqualTo,
                    new Welririx.Core.Data.IDOperativeByCommonID("Inventory", "TransactionListing.TransactionNumber"));
            additionalIDOperatives.Add(IDO_TranNo);
            additionalIDOperatives.Add(new Welririx.Core.Data.IDOperativeByCommonID("Inventory", "LotTransaction.Lot", Welririx.Core.Data.ComparisonOperator.GreaterThan, 1));

            // Set before the call because the base PerformSearch passes UseDistinctSelect to
            // Component.Search; it is saved in state, so it stays set after this search.
            UseDistinctSelect = true;
            // substitute is false, so these operatives are added to the screen criteria, and the
            // base method skips any that the builder already contains.
            returnResult = PerformSearch(additionalIDOperatives, false);

            return returnResult;
        }//end PerformSearch

        public Result OpenPartPopup()
        {
            string stringPartNumber = GetControlValueContaining("ebPartNo").ToString();
            // The popup's return values arrive in ReturnFromPartPopup.
            return CallChildApplet("Welririx.Inventory.Setup.PartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPartPopup), stringPartNumber);
        }

        public Result ReturnFromPartPopup(params Object[] parameters)
        {
            Result returnResult = Result.Success;
            //get the value and set it in the text field.

            if (parameters != null && parameters.Length > 0 && parameters[0] is string)
            {
                string tempPartNumber = parameters[0].ToString();
                returnResult += SetControlValueContaining("ebPartNo", tempPartNumber);
            }
            return returnResult;
        }

        public Result OpenStockAreaPopup()
        {
            return CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromStockAreaPopup), Welririx.Core.Converter.CastToString(GetControlValueContaining("ebStockArea")));
        }

        public Result ReturnFromStockAreaPopup(params Object[] parameters)
        {
            Result returnResult = Result.Success;

            // Same rule as the part popup: only a string first parameter replaces the ebStockArea
            // text.
            if (parameters != null && parameters.Length > 0 && parameters[0] is string)
            {
                string tempStockAreaCode = parameters[0].ToString();
                returnResult += SetControlValueContaining("ebStockArea", tempStockAreaCode);
            }
            return returnResult;
        }
    }
}
