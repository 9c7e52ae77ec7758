<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Materials Manager</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbStockArea" runat="server" Title="Stock area">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" />
			<wx:Button id="btnSearch" runat="server" Text="Search" Rule="Search" /></div>
	</wx:GroupBox>
	<wx:Grid id="gStockItems" runat="server" Title="Stock items" />
	<p>
		<wx:Button id="btnIssue" runat="server" Text="Issue" Rule="OpenAction" />
		<wx:Button id="btnReserve" runat="server" Text="Reserve" Rule="OpenAction" />
		<wx:Button id="btnTransfer" runat="server" Text="Transfer" Rule="OpenAction" />
		<wx:Button id="btnReceipt" runat="server" Text="Receipt" Rule="OpenAction" />
		<wx:Button id="btnAssemble" runat="server" Text="Assemble" Rule="OpenAction" />
		<wx:Button id="btnDisassemble" runat="server" Text="Disassemble" Rule="OpenAction" />
		<wx:Button id="btnAdjust" runat="server" Text="Adjust" Rule="OpenAction" />
		<wx:Button id="btnPOReceipt" runat="server" Text="PO Receipt" Rule="OpenAction" />
	</p>
	<wx:Grid id="gRequisitionLines" runat="server" Title="Open requisition lines" />
	<p>
		<wx:Button id="btnIssueLines" runat="server" Text="Issue" Rule="OpenFulfillment" />
		<wx:Button id="btnReserveLines" runat="server" Text="Reserve" Rule="OpenFulfillment" />
		<wx:Button id="btnTransferLines" runat="server" Text="Transfer" Rule="OpenFulfillment" />
		<wx:Button id="btnReceiptLines" runat="server" Text="Receipt" Rule="OpenFulfillment" />
		<wx:Button id="btnDirectShipmentLines" runat="server" Text="Direct Shipment" Rule="OpenFulfillment" />
	</p>
</form>
</body>
</html>
