<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.TransactionMenu" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Inventory Transactions</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:TabPane id="tpTransactionMenuTabPane" runat="server">
		<h2>Inventory Transactions</h2>
	</wx:TabPane>
</form>
</body>
</html>
