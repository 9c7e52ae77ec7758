<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Part Receipt</title></head>
<body>
<form id="form1" runat="server">
	<wx:GroupBox id="gbReceipt" runat="server" Title="Part receipt">
		<div><wx:EditBox id="ebTransactionNumber" runat="server" LabelText="Receipt" LabelOffset="120" ReadOnly="true" Bind="InvoiceReceipt.TransactionNumber.TransactionNumber" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="120" ReadOnly="true" Bind="InvoiceReceipt.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPackingSlipNumber" runat="server" LabelText="Packing slip" LabelOffset="120" Bind="InvoiceReceipt.PackingSlipNumber" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="120" Required="true" FormatType="Quantity" Bind="InvoiceReceipt.Quantity" /></div>
		<div><wx:EditBox id="ebUnitCost" runat="server" LabelText="Unit cost" LabelOffset="120" Required="true" Bind="InvoiceReceipt.UnitCost" /></div>
	</wx:GroupBox>
	<p><wx:Button id="btnUpdate" runat="server" Text="Update" Rule="UpdateInvoiceReceipt" /></p>
</form>
</body>
</html>
