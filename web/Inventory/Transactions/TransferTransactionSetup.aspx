<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.TransferTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Transfer Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Transfer">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="From stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="TransferTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="From location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="TransferTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="TransferTransaction.StockInformation.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebDestStockArea" runat="server" LabelText="To stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaDestPopup" Bind="TransferTransaction.DestinationArea.StockArea" /></div>
		<div><wx:EditBox id="ebDestLocationName" runat="server" LabelText="To location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="TransferTransaction.DestinationStockedPart.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" Required="true" FormatType="Quantity" Bind="TransferTransaction.Quantity" /></div>
		<div><wx:EditBox id="ebTotalCost" runat="server" LabelText="Total cost" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="TransferTransaction.TransferReason" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="TransferTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Transferred by (employee)" LabelOffset="150" Bind="TransferTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:EditBox id="ebRecEmployee" runat="server" LabelText="Received by" LabelOffset="150" Bind="TransferTransaction.ReceivedBy" /></div>
		<div><wx:EditBox id="ebRequisition" runat="server" LabelText="Requisition" LabelOffset="150" HasPopupButton="true" Rule="OnRequisitionPopup" Bind="TransferTransaction.RequisitionLineItem.Requisition.RequisitionKey" />
			<wx:EditBox id="ebRequisitionLineItem" runat="server" LabelText="Line item" LabelOffset="100" Bind="TransferTransaction.RequisitionLineItem.LineItem" /></div>
		<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
		<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="TransferTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="PreSaveTransfer" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
