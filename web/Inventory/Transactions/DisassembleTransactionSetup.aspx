<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.DisassembleTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Disassemble Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="nbDisassemble" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Disassemble">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="DisassembleTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="DisassembleTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Kit part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" Bind="DisassembleTransaction.StockInformation.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Kits to disassemble" LabelOffset="150" Required="true" FormatType="Quantity" Bind="DisassembleTransaction.Quantity" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="DisassembleTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="DisassembleTransaction.Comments" />
	</wx:GroupBox>
	<p><wx:Button id="btnNext" runat="server" Text="Next" Rule="OpenNextPage" /></p>
</form>
</body>
</html>
