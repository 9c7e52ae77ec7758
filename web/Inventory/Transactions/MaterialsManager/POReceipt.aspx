<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PO Receipt</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="PO Receipt">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebPONum" runat="server" LabelText="Purchase order" LabelOffset="150" HasPopupButton="true" Rule="OnPOPopup" OnChangeRule="LoadPO" Bind="ReceiptTransaction.PurchaseOrder.PurchaseOrderKey" />
			<wx:EditBox id="ebVendor" runat="server" LabelText="Vendor" LabelOffset="100" /></div>
		<div><wx:EditBox id="ebPackingSlip" runat="server" LabelText="Packing slip" LabelOffset="150" Bind="ReceiptTransaction.PackSlipNumber" /></div>
		<div><wx:EditBox id="ebCarrier" runat="server" LabelText="Carrier" LabelOffset="150" Bind="ReceiptTransaction.Carrier" />
			<wx:EditBox id="ebContainer" runat="server" LabelText="Container" LabelOffset="100" Bind="ReceiptTransaction.Container" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReceiptTransaction.TransactionDateTime" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="ReceiptTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gPOReceipt" runat="server" Title="Open deliveries" CanEdit="true" EditColumns="gcReceivedQty,gcUnitCost,gcLocation,gcManufacturer" RowEditRule="OnRowEdit"
		CellPopupRules="gcLocation:OnLocationPopup,gcManufacturer:OnGridManufacturerPopup" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerSavePrePOReceipt" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
