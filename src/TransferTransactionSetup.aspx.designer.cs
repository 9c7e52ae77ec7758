namespace Welririx.Inventory.Transactions {
    
    
    public partial class TransferTransactionSetup {
        
        protected global::Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        
        protected global::Welririx.UI.Web.Controls.HTMLComments HTMLComments;
        
        protected global::Welririx.UI.Web.Controls.GroupBox gbComments;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebQuantity;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebDate;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebEmployee;
        
        protected global::Welririx.UI.Web.Controls.GroupBox gbAdditionalInfo;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebPartNumber;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebDestStockArea;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebDestLocationName;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebRecEmployee;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebReason;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebTotalCost;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebStockArea;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebLocationName;
        
        protected global::Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
        
        protected global::Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
        
        protected global::Welririx.UI.Web.Controls.Label lblDestBudgetNum;
        
        protected global::Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebPartDescription;
    }
}
