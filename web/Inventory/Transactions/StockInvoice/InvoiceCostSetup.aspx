<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.InvoiceCostSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Stock Invoice Cost Setup</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbInvoice" runat="server" Title="Invoice">
		<div><wx:EditBox id="ebVendor" runat="server" LabelText="Vendor" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OnVendorPopup" Bind="InvoiceCost.Vendor.Code" /></div>
		<div><wx:EditBox id="ebInvoiceNumber" runat="server" LabelText="Invoice number" LabelOffset="150" Required="true" Bind="InvoiceCost.InvoiceNumber" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbReceipts" runat="server" Title="Part receipts">
		<wx:Button id="btnAddReceipts" runat="server" Text="Add receipts" Rule="OnInvoiceReceiptPopup" />
		<wx:Grid id="gdPartInfo" runat="server" CanDelete="true" Bind="InvoiceCost.InvoiceReceipt" Columns="InvoiceReceipt.TransactionNumber.TransactionNumber, InvoiceReceipt.Part.PartNumber, InvoiceReceipt.Quantity, InvoiceReceipt.PackingSlipNumber" />
	</wx:GroupBox>
	<p><wx:Button id="btnSave" runat="server" Text="Save" Rule="SaveInvoiceCost" /></p>
</form>
</body>
</html>
