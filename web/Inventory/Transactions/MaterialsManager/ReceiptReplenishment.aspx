<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Receipt (replenishment)</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Receipt">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReceiptTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebVendor" runat="server" LabelText="Vendor" LabelOffset="150" Bind="ReceiptTransaction.Vendor.Code" /></div>
		<div><wx:EditBox id="ebPackingSlipNumber" runat="server" LabelText="Packing slip" LabelOffset="150" Bind="ReceiptTransaction.PackSlipNumber" /></div>
		<div><wx:EditBox id="ebCarrier" runat="server" LabelText="Carrier" LabelOffset="150" Bind="ReceiptTransaction.Carrier" />
			<wx:EditBox id="ebContainer" runat="server" LabelText="Container" LabelOffset="100" Bind="ReceiptTransaction.Container" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="ReceiptTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gReceipt" runat="server" Title="Requisition lines to receive" CanEdit="true" EditColumns="gcPONum,gcReceiptQty,gcUnitCost,gcPackSlip,gcVendor" RowEditRule="OnRowEdit" CellPopupRules="gcPONum:OnPOPopup" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerPreSaveReceipt" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
