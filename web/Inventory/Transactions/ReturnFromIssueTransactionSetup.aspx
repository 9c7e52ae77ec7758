<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ReturnFromIssueTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Return From Issue Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Return from issue">
		<div><wx:EditBox id="ebIssTransNumber" runat="server" LabelText="Issue number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenReturnIssueTransactionNumberPopup" OnChangeRule="CalculateTotalCostOfReturn" Bind="ReturnFromIssueTransaction.FromTransactionNumber.TransactionNumber" /></div>
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="ReturnFromIssueTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="ReturnFromIssueTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="ReturnFromIssueTransaction.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" Required="true" FormatType="Quantity" OnChangeRule="CalculateTotalCostOfReturn" Bind="ReturnFromIssueTransaction.Quantity" />
			<wx:EditBox id="ebUnitOfIssue" runat="server" LabelText="Unit of issue" LabelOffset="100" ReadOnly="true" Bind="ReturnFromIssueTransaction.UnitOfIssue.Code" /></div>
		<div><wx:EditBox id="ebPartsReturned" runat="server" LabelText="Parts returned" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebTotalCost" runat="server" LabelText="Total cost" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="ReturnFromIssueTransaction.Reason" /></div>
		<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Returned from" LabelOffset="150" Bind="ReturnFromIssueTransaction.TransactionLocation" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReturnFromIssueTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Received by (employee)" LabelOffset="150" Bind="ReturnFromIssueTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:EditBox id="ebRecEmployee" runat="server" LabelText="Returned by" LabelOffset="150" Bind="ReturnFromIssueTransaction.ReceivedBy" /></div>
		<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
		<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="ReturnFromIssueTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="PreSaveReturnFromIssue" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
