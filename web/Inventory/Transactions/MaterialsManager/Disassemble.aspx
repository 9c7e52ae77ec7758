<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Disassemble</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Disassemble">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="DisassembleTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="DisassembleTransaction.TransactionDateTime" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="DisassembleTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gDisassemble" runat="server" Title="Kits to disassemble" CanEdit="true" EditColumns="gcQty" RowEditRule="OnRowEdit" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerPreSaveDisassemble" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
