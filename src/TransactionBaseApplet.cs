/*
 * Maps a transaction code such as "ADJ" or "DIR" to a setup page name, a component moniker and a
 * bind name, and keeps all three lookups in applet state. SetDefaultValues builds three Hashtables
 * keyed by the same codes and saves them. SetDefaultValuesAndViewPage must run after that, because
 * it reads the tables back to resolve the chosen code, registers the matching component in
 * CompList and saves the resolved page, moniker and bind. GetPageUrl then returns the saved page
 * name. CleanUpStateSettings clears every state key the class writes.
 */
#region Visual Studio Generated Using Directives
using System;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Logging;
using Welririx.Core.WorkflowProcess;
using Welririx.Inventory;
#endregion


namespace Welririx.Inventory.Transactions
{
    /// <summary>
    /// Base applet for the inventory transaction pages.
    /// </summary>
    public class TransactionBaseApplet : Welririx.UI.Web.VisualApplet 
    {
        #region constants

        /// <summary>
        /// Bind names that the bind table pairs with each code. The issue bind is also used for the
        /// extra component a "DIR" transaction adds.
        /// </summary>
        protected const string m_ADJ_TRANSACTION = "AdjustmentTransaction";
        protected const string m_ISS_TRANSACTION = "IssueTransaction";
        protected const string m_REC_TRANSACTION = "ReceiptTransaction";
        protected const string m_RES_TRANSACTION = "ReserveTransaction";
        protected const string m_ASS_TRANSACTION = "AssembleTransaction";
        protected const string m_DIS_TRANSACTION = "DisassembleTransaction";
        protected const string m_TFR_TRANSACTION = "TransferTransaction";
        protected const string m_RFI_TRANSACTION = "ReturnFromIssueTransaction";
        protected const string m_RTV_TRANSACTION = "ReturnToVendorTransaction";
        protected const string m_RFR_TRANSACTION = "ReturnFromReserveTransaction";
        protected const string m_REV_TRANSACTION = "ReverseTransaction";
        protected const string m_CAD_TRANSACTION = "AverageCostAdjustmentTransaction";
        
        /// <summary>
        /// State keys for the three lookup tables. The page, moniker and bind tables are all keyed
        /// by the same transaction codes.
        /// </summary>
        private const string m_PAGE_LIST = "PageList";
        private const string m_BIND_LIST="BindList";
        private const string m_MONK_LIST="MonkList";
        #endregion

        #region constructors
        ///<summary>
        ///Constructor
        ///</summary>
        public TransactionBaseApplet()
        {

        }

        #endregion

        #region overridden members
        ///<summary>
        ///Sets defaults when applet loads
        ///</summary>
        protected override Result SetDefaultValues()
        {
            // This value is replaced by the base call's result, and that result is what gets
            // returned. The tables are built whether the base call succeeds or not.
            Result result = Result.Success;
            ///Call the base class first
            result = base.SetDefaultValues ();
            
            //this will hold all the page urls needed during runtime.

            SaveStateValue("PageViewer",null);
            // Together with the line above, this resets the resolved page, moniker and bind, so
            // GetPageUrl returns null until a type is chosen.
            SaveStateValue("PageMoniker", null);
            SaveStateValue("PageBind",null);
            
            this.SaveStateValue(m_PAGE_LIST, null);
            this.SaveStateValue(m_MONK_LIST, null);
            this.SaveStateValue(m_BIND_LIST, null);
            
            //create a hashtable that holds all the url pages
            System.Collections.Hashtable lstPage = new System.Collections.Hashtable ();
            if (lstPage != null)
            {
                // Hashtable.Add throws on a duplicate key, so each code may appear only once per
                // table. Every code must also exist in all three tables, because the lookup
                // indexes all three with the same code.
                lstPage.Add("ADJ", "AdjustmentTransactionSetup");
                lstPage.Add("ISS", "IssueTransactionSetup");
                lstPage.Add("REC", "ReceiptTransactionSetup");
                lstPage.Add("TFR", "TransferTransactionSetup");
                lstPage.Add("RES", "ReserveTransactionSetup");
                lstPage.Add("RFI", "ReturnFromIssueTransactionSetup");
                lstPage.Add("RTV", "ReturnToVendorTransactionSetup");
                lstPage.Add("RFR", "ReturnFromReserveTransactionSetup");
                lstPage.Add("RFD", "ReturnFromDirectShipmentTransactionSetup");
                lstPage.Add("REV", "ReverseTransactionSetup");
                lstPage.Add("ASS", "AssembleTransactionSetup");
                lstPage.Add("DIS", "DisassembleTransactionSetup");
                lstPage.Add("DIR", "DirectShipmentTransactionSetup");
                lstPage.Add("CAD", "AverageCostAdjustmentTransactionSetup");      
              
                SaveStateValue(m_PAGE_LIST, lstPage);
            }
            
            System.Collections.Hashtable lstMoniker = new System.Collections.Hashtable ();
            
            if (lstMoniker != null)
            {
                lstMoniker.Add("ADJ", "Welririx.Inventory.StockAdjustmentTransaction");
                lstMoniker.Add("ISS", "Welririx.Inventory.IssueTransaction");
                lstMoniker.Add("REC", "Welririx.Inventory.ReceiptTransaction");
                lstMoniker.Add("TFR", "Welririx.Inventory.TransferTransaction");
                lstMoniker.Add("RES", "Welririx.Inventory.PartReserveTransaction");
                lstMoniker.Add("RFI", "Welririx.Inventory.ReturnFromIssueTransaction");
                lstMoniker.Add("RTV", "Welririx.Inventory.ReturnToVendorTransaction");
                // "RFD" has its own setup page but reuses the return-to-vendor component and bind.
                lstMoniker.Add("RFD", "Welririx.Inventory.ReturnToVendorTransaction");
                lstMoniker.Add("RFR", "Welririx.Inventory.ReturnFromReserveTransaction");
                lstMoniker.Add("REV", "Welririx.Inventory.ReverseTransaction");
                lstMoniker.Add("ASS", "Welririx.Inventory.AssembleTransaction");
                lstMoniker.Add("DIS", "Welririx.Inventory.DisassembleTransaction");
                // "DIR" resolves to the receipt component here. The issue component it also needs
                // is added in SetDefaultValuesAndViewPage.
                lstMoniker.Add("DIR", "Welririx.Inventory.ReceiptTransaction");
                lstMoniker.Add("CAD", "Welririx.Inventory.AverageCostAdjustmentTransaction");
                SaveStateValue(m_MONK_LIST, lstMoniker);    
            }
            System.Collections.Hashtable lstBind = new System.Collections.Hashtable ();
            if (lstBind != null)
            {
                lstBind.Add("ADJ", m_ADJ_TRANSACTION);
                lstBind.Add("ISS", m_ISS_TRANSACTION);
                lstBind.Add("REC", m_REC_TRANSACTION);
                lstBind.Add("TFR", m_TFR_TRANSACTION);
                lstBind.Add("RES", m_RES_TRANSACTION);
                lstBind.Add("RFI", m_RFI_TRANSACTION);
                lstBind.Add("RTV", m_RTV_TRANSACTION);
                // This matches the moniker table, so "RFD" binds the return-to-vendor component
                // under the return-to-vendor name.
                lstBind.Add("RFD", m_RTV_TRANSACTION);
                lstBind.Add("RFR", m_RFR_TRANSACTION);
                lstBind.Add("ASS", m_ASS_TRANSACTION);
                lstBind.Add("DIS", m_DIS_TRANSACTION);
                lstBind.Add("DIR", m_REC_TRANSACTION);
                lstBind.Add("REV", m_REV_TRANSACTION);
                lstBind.Add("CAD", m_CAD_TRANSACTION);                               

                SaveStateValue (m_BIND_LIST, lstBind);    
            }
            
            return result;
        }

        /// <summary>
        /// Removes the lookup tables, the resolved page, moniker and bind, and the chosen and
        /// reverse transaction types.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(m_PAGE_LIST);
            ClearStateValue("PageViewer");

            ClearStateValue("PageMoniker");
            ClearStateValue("PageBind");
            ClearStateValue(m_MONK_LIST);
            ClearStateValue(m_BIND_LIST);
            
            ClearStateValue("TransactionType");
            ClearStateValue("ReverseTransactionType");
        }
        #endregion

        #region Methods

        /// <summary>
        /// Resolves a transaction code to its page, component and bind, and registers the
        /// component. objType must not be null, because ToString is called before the try block.
        /// </summary>
        protected Result SetDefaultValuesAndViewPage(object objType)
        {
            Result result = Welririx.Core.Result.Success;
            string strType = objType.ToString();
            
            // "REVR" and "REVA" are aliases for a reversal. They record the underlying type in
            // ReverseTransactionType and then resolve as "REV". For example, "REVA" saves "ADJ"
            // and yields the page ReverseTransactionSetup with bind ReverseTransaction.
            if (strType == "REVR")
            {
                SaveStateValue("ReverseTransactionType",  "REC");
                strType = "REV";
            }
            
            if (strType == "REVA")
            {
                SaveStateValue("ReverseTransactionType", "ADJ");
                strType = "REV";
            }    
            
            // The type is saved before the lookups because each lookup reads it back from state.
            // It stays saved even if the lookup below fails.
            SaveStateValue("TransactionType",  strType);
          
            try
            {
              	string strpage =null;	
                string strmoniker = null;
                string strbind = null;
                
                System.Collections.Hashtable hashPage =(System.Collections.Hashtable) (this.GetStateValue(m_PAGE_LIST));
                
                if(hashPage != null)
                {
                    // The Hashtable indexer returns null for an unknown code, so ToString throws.
                    // For a code like "XYZ", control jumps to the catch, and nothing is registered
                    // or saved for the page.
                    strpage = hashPage[this.GetStateValue("TransactionType").ToString()].ToString(); 
                }
                
                System.Collections.Hashtable hashMoniker =(System.Collections.Hashtable) (this.GetStateValue(m_MONK_LIST));
                
                if(hashMoniker != null)
                {
                    strmoniker =hashMoniker[this.GetStateValue ("TransactionType").ToString()].ToString(); 
                }

                System.Collections.Hashtable hashBind=(System.Collections.Hashtable) (this.GetStateValue(m_BIND_LIST));
                
                if (hashBind != null)
                {
                    strbind = hashBind[this.GetStateValue ("TransactionType").ToString()].ToString(); 
                }

                // Creates the component from the moniker and registers it in CompList under the
                // bind name.
                CompList.Add(NewComponent(strmoniker), strbind);
                
                // A direct shipment needs both a receipt and an issue component.
                if (strType == "DIR")
                {
                    CompList.Add(NewComponent("Welririx.Inventory.IssueTransaction"), m_ISS_TRANSACTION);                                    
                }
                
                // The resolved values are saved only after the components are registered. On an
                // exception they keep their previous values.
                SaveStateValue("PageViewer",strpage );
                SaveStateValue("PageMoniker",strmoniker );
                SaveStateValue("PageBind",strbind );

            }
            catch(Exception ex)
            {                
                OpenErrorBox(ex);
            }
            
            // Success is returned even after an exception. Failures surface only through
            // OpenErrorBox.
            return result;
        }
     

        /// <summary>
        /// Returns the setup page name saved by SetDefaultValuesAndViewPage. It is null before any
        /// type is resolved or after the state is cleaned up.
        /// </summary>
        protected String GetPageUrl()
        {
            String url=null;
            
            if(GetStateValue("PageViewer") !=null )
            {
                url =GetStateValue("PageViewer").ToString() ;
            }
            return url;
        }
        #endregion
    }
}
