<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ReverseTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Reverse Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:Label id="Label1" runat="server" Text="Reverse a receipt or an adjustment: its parts leave (or come back to) stock." />
	<wx:GroupArea id="GroupArea1" runat="server">
		<div><wx:EditBox id="ebTransactionNumber" runat="server" LabelText="Transaction number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenReverseTrasactionPopup" /></div>
		<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="ReverseTransaction.Reason" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReverseTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Reversed by (employee)" LabelOffset="150" Bind="ReverseTransaction.TransactionBy.EmployeeID" /></div>
	</wx:GroupArea>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="ReverseTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="SaveReverse" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
