<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Assemble</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Assemble">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="AssembleTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="AssembleTransaction.TransactionDateTime" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="AssembleTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gAssemble" runat="server" Title="Kits to assemble" CanEdit="true" EditColumns="gcQty" RowEditRule="OnRowEdit" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerPreSaveAssemble" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
