<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ReturnFromReserveTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Return From Reserve Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Return from reserve">
		<div><wx:EditBox id="ebResTransNumber" runat="server" LabelText="Reservation" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenReserveTransaction" Bind="ReturnFromReserveTransaction.FromTransactionNumber.TransactionNumber" /></div>
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="ReturnFromReserveTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="ReturnFromReserveTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="ReturnFromReserveTransaction.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" Required="true" FormatType="Quantity" Bind="ReturnFromReserveTransaction.Quantity" /></div>
		<div><wx:EditBox id="ebLocation" runat="server" LabelText="Deliver to" LabelOffset="150" Bind="ReturnFromReserveTransaction.TransactionLocation" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReturnFromReserveTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Entered by (employee)" LabelOffset="150" Bind="ReturnFromReserveTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:EditBox id="ebReserveEmployee" runat="server" LabelText="Returned by" LabelOffset="150" Bind="ReturnFromReserveTransaction.ReservedBy" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="ReturnFromReserveTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="SaveReturnFromReserve" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
