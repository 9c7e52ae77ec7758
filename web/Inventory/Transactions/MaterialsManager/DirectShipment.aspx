<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Direct Shipment</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Direct shipment">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReceiptTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebCarrier" runat="server" LabelText="Carrier" LabelOffset="150" Bind="ReceiptTransaction.Carrier" />
			<wx:EditBox id="ebContainer" runat="server" LabelText="Container" LabelOffset="100" Bind="ReceiptTransaction.Container" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="ReceiptTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gDirectShipment" runat="server" Title="Requisition lines to ship" CanEdit="true" EditColumns="gcQuantity,gcPackingSlipNum,gcUnitCost" RowEditRule="OnRowEdit" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerPreSaveDirectShipment" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
