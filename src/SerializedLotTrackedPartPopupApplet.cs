/*
 * Modal popup that lists the lot transactions for one stock-information key and transaction
 * number. InitView takes those two keys and a part number into fields and opens
 * ShowSerializedAndLotTrackedParts.aspx as a 400 by 386 modal window. SaveStateSettings stores the
 * three fields under SV_ keys, RetrieveStateSettings reads them back and CleanUpStateSettings
 * clears them. InitialLoad loads the LotTransactionCol component with both keys and titles the
 * gdSerialLotTrack grid with the part number.
 */
using Welririx.Core;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.UI.Web.Events;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    /// Summary description for SerializedLotTrackedPartPopupApplet.
    /// </summary>
    public class SerializedLotTrackedPartPopupApplet : ChildVisualApplet
    {
        /// <summary>
        /// This is the ID under which SetDefaultValues registers the LotTransactionCollection in
        /// CompList and under which InitialLoad fetches it back.
        /// </summary>
        private const string m_LOTTRANSACTIONS = "LotTransactionCol";
        private int m_StockInfoKey;
        private int m_TranNo;
        private string m_PartNo;

        protected override string PageUrl
        {
            get { return this.PagePath + "/SerializedLotTracked/ShowSerializedAndLotTrackedParts.aspx"; }
        }

        /// <summary>
        /// The three arguments are kept in fields before the window opens; InitialLoad later
        /// filters by the two keys and titles the grid with partNo.
        /// </summary>
        public Result InitView(int iStockInfoKey, int transactionNum, string partNo)
        {
            Result result = Result.Success;
            m_StockInfoKey = iStockInfoKey;
            m_TranNo = transactionNum;
            m_PartNo = partNo;
            string tempWinTitle = LoadLocalString("SerializedLotTrackedPart");
            result = OpenModalWindow(PageUrl, 400, 386, tempWinTitle);
            return result;
        }

        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            result += base.SetDefaultValues();
            //add scenario defs here
            CompList.Add("Welririx.Inventory.LotTransactionCollection", m_LOTTRANSACTIONS);
            return result;
        }

        /// <summary>
        /// These keys must match the ones read in RetrieveStateSettings and cleared in
        /// CleanUpStateSettings.
        /// </summary>
        protected override void SaveStateSettings()
        {
            base.SaveStateSettings();
            //save session values here
            SaveStateValue("SV_STKOCKINFO", m_StockInfoKey);
            SaveStateValue("SV_TRANNO", m_TranNo);
            SaveStateValue("SV_PARTNO", m_PartNo);
        }

        /// <summary>
        /// The (int) casts unbox the stored values, so a missing key yields null and the cast
        /// throws; SaveStateSettings must have stored these keys first.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result result = Result.Success;
            result = base.RetrieveStateSettings();
            //retrieve session values here
            this.m_StockInfoKey = (int)GetStateValue("SV_STKOCKINFO");
            this.m_TranNo = (int)GetStateValue("SV_TRANNO");
            this.m_PartNo = (string)GetStateValue("SV_PARTNO");

            return result;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue("SV_STKOCKINFO");
            this.ClearStateValue("SV_TRANNO");
            this.ClearStateValue("SV_PARTNO");
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            result = base.InitialLoad();
            if (result.IsSuccess)
            {
                // Load data 1st scenario

                ILotTransactionCollection myLots = (ILotTransactionCollection)this.CompList.GetByID(m_LOTTRANSACTIONS);

                // Both operatives go to Load, filtering LotTransaction by the StockInformation key
                // and by the TransactionNumber.
                DBOperativeCollection myOpCollection = new DBOperativeCollection();
                string comID = "Inventory";
                string attrName = "LotTransaction.StockInformation";
                myOpCollection.Add(new IDOperativeByCommonID(comID, attrName, ComparisonOperator.EqualTo, m_StockInfoKey));
                attrName = "LotTransaction.TransactionNumber";
                myOpCollection.Add(new IDOperativeByCommonID(comID, attrName, ComparisonOperator.EqualTo, m_TranNo));

                // A failed load is added to result, but the grid title is still set.
                result += myLots.Load(myOpCollection);

                // The title is set only when gdSerialLotTrack is found; a missing grid is skipped
                // without error.
                Welririx.UI.Web.Controls.Grid myGrid = (Grid)this.FindControl("gdSerialLotTrack");
                if (myGrid != null)
                {
                    myGrid.Title = m_PartNo;
                }
            }
            return result;
        }

        public override Result DefaultCloseRule()
        {
            return this.CloseModalView(true);
        }
    }
}
