<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.InvoiceCostInfoViewer" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Stock Invoice Cost</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbInvoice" runat="server" Title="Invoice">
		<div><wx:EditBox id="ebInvoiceNumber" runat="server" LabelText="Invoice number" LabelOffset="150" ReadOnly="true" Bind="InvoiceCost.InvoiceNumber" />
			<wx:EditBox id="ebVendor" runat="server" LabelText="Vendor" LabelOffset="100" ReadOnly="true" Bind="InvoiceCost.Vendor.Code" />
			<wx:EditBox id="ebInvoiceReceivedDate" runat="server" LabelText="Received" LabelOffset="100" ReadOnly="true" Bind="InvoiceCost.InvoiceReceivedDate" /></div>
	</wx:GroupBox>
	<wx:TabPane id="tpInvoiceCost" runat="server">
		<wx:TabPage id="tpReceipts" runat="server" Title="Part receipts" Method="Swap_Receipts" />
		<wx:TabPage id="tpAdditional" runat="server" Title="Additional costs" Method="Swap_Additional" />
		<wx:TabPage id="tpComments" runat="server" Title="Comments" Method="Swap_Comments" />
	</wx:TabPane>
	<p>
		<wx:Button id="btnCalculate" runat="server" Text="Calculate" Rule="OnCalculateInvoceCost" />
		<wx:Button id="btnDistribute" runat="server" Text="Distribute" Rule="OnDistributeInvoiceCost" />
	</p>
</form>
</body>
</html>
