namespace Welririx.Inventory.Transactions {
    
    
    public partial class TransactionMenu {
        
        protected global::Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        
        protected global::Welririx.UI.Web.Controls.TabPane tpTransactionMenuTabPane;
    }
}
