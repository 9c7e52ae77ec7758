namespace Welririx.Inventory.Transactions {
    
    
    public partial class TransactionLookup {
        
        protected global::Welririx.UI.Web.Controls.EditBox ebLocationName;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebEmployeeID;
        
        protected global::Welririx.UI.Web.Controls.DropDownBox DDBTransactionType;
        
        protected global::Welririx.UI.Web.Controls.Grid gdTransactionLookup;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebStockArea;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem1;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem2;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem3;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem4;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem5;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem6;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem7;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem8;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem9;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem10;
        
        protected global::Welririx.UI.Web.Controls.DropDownItem dropDownItem11;
        
        protected global::Welririx.UI.Web.Controls.NavigationBar nbSearchTransaction;
        
        protected global::Welririx.UI.Web.Controls.SearchRange SearchRange1;
        
        protected global::Welririx.UI.Web.Controls.SearchRange Searchrange2;
        
        protected global::Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
        
        protected global::Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
        
        protected global::Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
        
        protected global::Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
        
        protected global::Welririx.UI.Web.Controls.Label lblDestBudgetNum;
        
        protected global::Welririx.UI.Web.Controls.EditBox ebPartNumber;
    }
}
