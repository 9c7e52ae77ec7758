<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.PostAddTransaction" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Create Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbPostAddMessage" runat="server">
		<wx:TextTemplate id="ttFinishMsg" runat="server" Template="Transaction {0} was saved."><wx:Label id="lblFinishNumber" runat="server" InfoViewer="OpenInfoviewer" /></wx:TextTemplate>
	</wx:GroupBox>
	<wx:GroupBox id="gbTransactionSummary" runat="server" Title="Transaction summary">
		<div><wx:TextTemplate id="ttTranNumber" runat="server" Template="{0} {1}"><wx:Label id="lblTranNumberCaption" runat="server" Text="Transaction number:" /><wx:Label id="lblTranNumber" runat="server" /></wx:TextTemplate></div>
		<div><wx:TextTemplate id="ttTranType" runat="server" Template="{0} {1}"><wx:Label id="lblTranTypeCaption" runat="server" Text="Transaction type:" /><wx:Label id="lblTranType" runat="server" /></wx:TextTemplate></div>
		<div><wx:TextTemplate id="ttTranQty" runat="server" Template="{0} {1}"><wx:Label id="lblTranQtyCaption" runat="server" Text="Quantity:" /><wx:Label id="lblTranQty" runat="server" /></wx:TextTemplate></div>
	</wx:GroupBox>
	<p>
		<wx:Button id="btnRestart" runat="server" Text="Create another" Rule="RestartProcess" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
