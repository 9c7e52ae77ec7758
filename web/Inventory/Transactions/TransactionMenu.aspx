<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.TransactionMenu" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Inventory Transactions</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:TabPane id="tpTransactionMenuTabPane" runat="server">
		<h2>Inventory Transactions</h2>
		<ul>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=ISS">Issue</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=REC">Receipt</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=DIR">Direct Shipment</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=TFR">Transfer</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=RES">Reserve</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=RFI">Return From Issue</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=RTV">Return To Vendor</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=RFR">Return From Reserve</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=RFD">Return From Direct Shipment</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=ADJ">Adjustment</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=CAD">Average Cost Adjustment</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=ASS">Assemble</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=DIS">Disassemble</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=REVR">Reverse Receipt</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionsApplet&amp;arg=REVA">Reverse Adjustment</a></li>
		</ul>
		<ul>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.TransactionLookupApplet">Transaction Lookup</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.SerialLotSearchApplet">Serial and Lot Search</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.InvoiceCostSetupApplet">Invoice Cost Setup</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.Transactions.InvoiceCostLookupApplet">Invoice Cost Lookup</a></li>
		<li><a href="../../Open.ashx?applet=Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet">Materials Manager</a></li>
		</ul>
	</wx:TabPane>
</form>
</body>
</html>
