/*
 * Sets up a transaction viewer applet and picks the sub-viewer and component that match a
 * transaction's type. SetDefaultValues rebuilds the component list around a transaction listing
 * component. It also stores three lookup tables in state, each keyed by a three-letter type code.
 * SetViewForID loads the listing by transaction number to learn that code, then uses the tables to
 * pick a page name, a component moniker and a bind ID, creates and loads that component, and saves
 * the choices in state for GetPageUrl. SetDefaultValues must run before SetViewForID, and
 * CleanUpStateSettings removes every state entry the two write.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Attributes;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Core.UI.Web;

namespace Welririx.Inventory.Transactions
{
    public class TransactionBaseInfoViewerApplet : InfoViewerApplet
    {
        // components
        private const string m_TRANSACTIONLISTING      = "TransactionListing";
        /// <summary>
        /// These are the IDs under which transaction components are stored in CompList; the bind
        /// table maps type codes onto them, so RFD shares the return-to-vendor ID and DIR shares
        /// the issue ID.
        /// </summary>
        private const string m_ADJ_TRANSACTION         = "AdjustmentTransaction";
        private const string m_ISS_TRANSACTION         = "IssueTransaction";
        private const string m_REC_TRANSACTION         = "ReceiptTransaction";
        private const string m_RES_TRANSACTION         = "ReserveTransaction";
        private const string m_ASS_TRANSACTION         = "AssembleTransaction";
        private const string m_DIS_TRANSACTION         = "DisassembleTransaction";
        private const string m_TFR_TRANSACTION         = "TransferTransaction";
        private const string m_RFI_TRANSACTION         = "ReturnFromIssueTransaction";
        private const string m_RTV_TRANSACTION         = "ReturnToVendorTransaction";
        private const string m_RFR_TRANSACTION         = "ReturnFromReserveTransaction";
        private const string m_REV_TRANSACTION         = "ReverseTransaction";
        private const string m_CAD_TRANSACTION         = "AverageCostAdjustmentTransaction";

        // KeyValue lists
        private const string m_PAGE_LIST = "PageList";
        /// <summary>
        /// State keys for the three Hashtables built in SetDefaultValues and read back in
        /// SetViewForID.
        /// </summary>
        private const string m_BIND_LIST = "BindList";
        private const string m_MONK_LIST = "MonkList";


        public TransactionBaseInfoViewerApplet()
        {
            // empty constructor
        } // end TransactionBaseInfoViewerApplet

        /// <summary>
        /// The component list is rebuilt only when the base defaults succeed, but the state reset
        /// and table loading below run either way; the returned result reflects only the base call
        /// and the list clear.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            result = base.SetDefaultValues();

            if (result.IsSuccess)
            {
                result = CompList.Clear();

                if (result.IsSuccess)
                {
                    ITransactionListing transList;
                    // The listing is added under the m_TRANSACTIONLISTING ID so SetViewForID can
                    // fetch it with GetByID; it is stamped with the current user's employee, which
                    // assumes CurrentUser implements IAccessUserBase.
                    transList = (ITransactionListing)ServerApplication.NewComponent("Welririx.Inventory.TransactionListing", null, CurrentUser);

                    if (transList != null)
                    {
                        CompList.Add(transList, m_TRANSACTIONLISTING);
                        transList.AddedBy = ((IAccessUserBase)CurrentUser).Employee.ToString();
                        transList.AddedDateTime = DateTime.Now;
                    }
                }
            }

            // Clear out the old List info
            SaveStateValue("PageViewer", null);
            // Resetting the saved page choices and tables here keeps values from a previously
            // viewed transaction from surviving into the new defaults.
            SaveStateValue("PageMoniker", null);
            SaveStateValue("PageBind", null);

            SaveStateValue(TransactionBaseInfoViewerApplet.m_PAGE_LIST, null);
            SaveStateValue(TransactionBaseInfoViewerApplet.m_MONK_LIST, null);
            SaveStateValue(TransactionBaseInfoViewerApplet.m_BIND_LIST, null);



            // load the Key Value Pair lists

            // KVP for PageNames
            Hashtable pageList = new Hashtable();
            // Hashtable.Add throws on a duplicate key, so each code may appear only once per
            // table; all three tables hold the same 14 codes because SetViewForID indexes each
            // with the same type code.
            if (pageList != null)
            {
                pageList.Add("ADJ", "Adj_TransactionViewer");
                pageList.Add("ISS", "Iss_TransactionViewer");
                pageList.Add("REC", "Rec_TransactionViewer");
                pageList.Add("TFR", "Tfr_TransactionViewer");
                pageList.Add("RES", "Res_TransactionViewer");
                pageList.Add("RFI", "Rfi_TransactionViewer");
                pageList.Add("RTV", "Rtv_TransactionViewer");
                pageList.Add("RFR", "Rfr_TransactionViewer");
                pageList.Add("ASS", "Ass_TransactionViewer");
                pageList.Add("DIS", "Dis_TransactionViewer");
                pageList.Add("DIR", "Dir_TransactionViewer");
                pageList.Add("RFD", "Rfd_TransactionViewer");
                pageList.Add("REV", "Rev_TransactionViewer");
                pageList.Add("CAD", "Cad_TransactionViewer");

                SaveStateValue(TransactionBaseInfoViewerApplet.m_PAGE_LIST, pageList);
            }

            // KVP for Component Monikers
            Hashtable monkList = new Hashtable();
            if (monkList != null)
            {
                // Monikers are handed to NewComponent in SetViewForID; RFD reuses the
                // return-to-vendor component and DIR reuses the issue component.
                monkList.Add("ADJ", "Welririx.Inventory.StockAdjustmentTransaction");
                monkList.Add("ISS", "Welririx.Inventory.IssueTransaction");
                monkList.Add("REC", "Welririx.Inventory.ReceiptTransaction");
                monkList.Add("TFR", "Welririx.Inventory.TransferTransaction");
                monkList.Add("RES", "Welririx.Inventory.PartReserveTransaction");
                monkList.Add("RFI", "Welririx.Inventory.ReturnFromIssueTransaction");
                monkList.Add("RTV", "Welririx.Inventory.ReturnToVendorTransaction");
                monkList.Add("RFD", "Welririx.Inventory.ReturnToVendorTransaction");
                monkList.Add("RFR", "Welririx.Inventory.ReturnFromReserveTransaction");
                monkList.Add("ASS", "Welririx.Inventory.AssembleTransaction");
                monkList.Add("DIS", "Welririx.Inventory.DisassembleTransaction");
                monkList.Add("DIR", "Welririx.Inventory.IssueTransaction");
                monkList.Add("REV", "Welririx.Inventory.ReverseTransaction");
                monkList.Add("CAD", "Welririx.Inventory.AverageCostAdjustmentTransaction");

                SaveStateValue(TransactionBaseInfoViewerApplet.m_MONK_LIST, monkList);
            }

            // KVP for Component Binding
            Hashtable bindList = new Hashtable();
            if (bindList != null)
            {
                // Traced for DIR: the page table gives Dir_TransactionViewer, the moniker table
                // the issue component, and this table the IssueTransaction bind ID.
                bindList.Add("ADJ", TransactionBaseInfoViewerApplet.m_ADJ_TRANSACTION);
                bindList.Add("ISS", TransactionBaseInfoViewerApplet.m_ISS_TRANSACTION);
                bindList.Add("REC", TransactionBaseInfoViewerApplet.m_REC_TRANSACTION);
                bindList.Add("TFR", TransactionBaseInfoViewerApplet.m_TFR_TRANSACTION);
                bindList.Add("RES", TransactionBaseInfoViewerApplet.m_RES_TRANSACTION);
                bindList.Add("RFI", TransactionBaseInfoViewerApplet.m_RFI_TRANSACTION);
                bindList.Add("RTV", TransactionBaseInfoViewerApplet.m_RTV_TRANSACTION);
                bindList.Add("RFD", TransactionBaseInfoViewerApplet.m_RTV_TRANSACTION);
                bindList.Add("RFR", TransactionBaseInfoViewerApplet.m_RFR_TRANSACTION);
                bindList.Add("ASS", TransactionBaseInfoViewerApplet.m_ASS_TRANSACTION);
                bindList.Add("DIS", TransactionBaseInfoViewerApplet.m_DIS_TRANSACTION);
                bindList.Add("DIR", TransactionBaseInfoViewerApplet.m_ISS_TRANSACTION);
                bindList.Add("REV", TransactionBaseInfoViewerApplet.m_REV_TRANSACTION);
                bindList.Add("CAD", TransactionBaseInfoViewerApplet.m_CAD_TRANSACTION);


                SaveStateValue(TransactionBaseInfoViewerApplet.m_BIND_LIST, bindList);
            }
            return result;
        } // end SetDefaultValues

        /// <summary>
        /// CleanUp ViewState when applet is closed
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // The base cleanup runs first, then every key written by SetDefaultValues and
            // SetViewForID is removed.
            base.CleanUpStateSettings();

            ClearStateValue("PageViewer");
            ClearStateValue("PageMoniker");
            ClearStateValue("PageBind");

            ClearStateValue(TransactionBaseInfoViewerApplet.m_PAGE_LIST);
            ClearStateValue(TransactionBaseInfoViewerApplet.m_MONK_LIST);
            ClearStateValue(TransactionBaseInfoViewerApplet.m_BIND_LIST);

            // Clear Transaction Specific items
            ClearStateValue("TransactionNumber");
            // TransactionNumber and TransactionType are written only by SetViewForID.
            ClearStateValue("TransactionType");
        } // end CleanUpStateSettings

        /// <summary>
        /// Load Info Viewer components and find Bind to correct component SubViewer
        /// </summary>
        /// <param name="objKey">TransactionNumber</param>
        /// <returns></returns>
        protected Result SetViewForID(object objKey)
        {
            Result result = Result.Success;
            // The key must parse as an int; a FormatException here is raised before the try block,
            // so it reaches the caller instead of OpenErrorBox.
            int transNum = int.Parse(objKey.ToString());

            // save the transactionNumber
            this.SaveStateValue("TransactionNumber", transNum);

            // Numbers below 2 return a warning at once without touching any component, though
            // TransactionNumber has already been saved in state.
            if (transNum < 2)
            {
                result = new Result(0, ResultSeverity.Warning, "No transaction record exists for this key");
                return result;
            }

            try
            {

                // The listing is the one registered by SetDefaultValues; it is cleared before
                // loading so no earlier transaction's fields carry over.
                ITransactionListing transRecord = (ITransactionListing)this.CompList.GetByID(TransactionBaseInfoViewerApplet.m_TRANSACTIONLISTING);

                if (transRecord != null)
                {
                    result = transRecord.Clear();
                    if (result.IsSuccess)
                    {
                        // The number is read back from state rather than from transNum; both hold
                        // the same parsed value.
                        transRecord.TransactionNumber = int.Parse(this.GetStateValue("TransactionNumber").ToString());
                        result = transRecord.LoadByKey();

                        // A load that succeeds but finds no data counts as a miss; the load result
                        // and an Error result are combined with + and returned.
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            this.SaveStateValue("TransactionType", transRecord.TransactionType);
                        }
                        else
                        {
                            return result + new Result(0, ResultSeverity.Error, "No transaction record exists for this key");
                        }
                    }
                }

                // Variables to hold object values from the KVP lists
                string viewerPage = null;
                string componentMonk = null;
                string bindByID = null;

                // Get the type of content FROM the transation
                string transType = this.GetStateValue("TransactionType").ToString();
                // The Hashtable indexer gives null for a code not in a table, and calling ToString
                // on that throws; like any exception in this block it goes to OpenErrorBox and the
                // method returns whatever result held at that point.
                Hashtable kvp_page = (Hashtable)this.GetStateValue(TransactionBaseInfoViewerApplet.m_PAGE_LIST);
                if (kvp_page != null)
                {
                    viewerPage = kvp_page[transType].ToString();
                }

            
                Hashtable kvp_monk = (Hashtable)this.GetStateValue(TransactionBaseInfoViewerApplet.m_MONK_LIST);
                if (kvp_monk != null)
                {
                    componentMonk = kvp_monk[transType].ToString();
                }

                Hashtable kvp_binding = (Hashtable)this.GetStateValue(TransactionBaseInfoViewerApplet.m_BIND_LIST);
                if (kvp_binding != null)
                {
                    bindByID = kvp_binding[transType].ToString();
                }

                // Add the new transaction Component using the BIND name
                CompList.Add(this.NewComponent(componentMonk), bindByID);

                
                // Add the ID to the SubViewer
                result = this.InitInfoViewer(objKey, bindByID);

                // Load the KeyValue into the Component
                IComponent content = this.CompList.GetByID(bindByID);
                // The result from InitInfoViewer is replaced by this clear-and-load, so the bound
                // component is loaded by PrimaryKey set to the saved transaction number.
                if (content != null)
                {
                    result = content.Clear();
                    if (result.IsSuccess)
                    {
                        content.PrimaryKey = int.Parse(this.GetStateValue("TransactionNumber").ToString());
                        result = content.LoadByKey();
                    }
                }

                // DIR transactions are shown through the issue component and also get a receipt
                // component loaded under the ReceiptTransaction ID; its load result is added to
                // the running result with +=.
                if (transType == "DIR")
                {
                    IReceiptTransaction transaction = (IReceiptTransaction)this.NewComponent("Welririx.Inventory.ReceiptTransaction");
                    if (transaction != null)
                    {
                        transaction.TransactionNumber = int.Parse(this.GetStateValue("TransactionNumber").ToString());
                        result += transaction.LoadByKey();
                    }
                    CompList.Add(transaction, TransactionBaseInfoViewerApplet.m_REC_TRANSACTION);
                }

                // These saves run only if nothing above threw; GetPageUrl reads PageViewer to
                // choose the next page.
                this.SaveStateValue("PageViewer", viewerPage);
                this.SaveStateValue("PageMoniker", componentMonk);
                this.SaveStateValue("PageBind", bindByID);

            } // end try
            catch (Exception e)
            {
                // Any exception is shown in an error box rather than rethrown, and the method
                // still returns the current result.
                this.OpenErrorBox(e);
            }

            return result;
        } // end SetViewForID

        /// <summary>
        /// Get the URL for the next page
        /// </summary>
        /// <returns></returns>
        protected string GetPageUrl()
        {
            // Returns null when no page has been chosen, such as after SetDefaultValues reset
            // PageViewer or after CleanUpStateSettings removed it.
            string retStr = null;

            if (this.GetStateValue("PageViewer") != null)
            {
                retStr = this.GetStateValue("PageViewer").ToString();
            }
            return retStr;
        } // end GetPageUrl
    }

}
