<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.IssueTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Issue Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Issue">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="IssueTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="IssueTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="IssueTransaction.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" Required="true" FormatType="Quantity" OnChangeRule="ValidatePartsCost" Bind="IssueTransaction.Quantity" />
			<wx:EditBox id="ebUnitOfIssue" runat="server" LabelText="Unit of issue" LabelOffset="100" ReadOnly="true" Bind="IssueTransaction.UnitOfIssue.Code" /></div>
		<div><wx:EditBox id="ebPartsIssued" runat="server" LabelText="Parts issued" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebResTransNumber" runat="server" LabelText="Reservation" LabelOffset="150" HasPopupButton="true" Rule="OpenReserveTransaction" OnChangeRule="OnSelectReserveTrans" Bind="IssueTransaction.ReservedTransactionNumber.TransactionNumber" /></div>
		<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Delivered to" LabelOffset="150" Bind="IssueTransaction.TransactionLocation" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="IssueTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Issued by (employee)" LabelOffset="150" Bind="IssueTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:EditBox id="ebRecEmployee" runat="server" LabelText="Received by" LabelOffset="150" Bind="IssueTransaction.ReceivedBy" /></div>
		<div><wx:EditBox id="ebRequisition" runat="server" LabelText="Requisition" LabelOffset="150" HasPopupButton="true" Rule="OnRequisitionPopup" Bind="IssueTransaction.RequisitionLineItem.Requisition.RequisitionKey" />
			<wx:EditBox id="ebRequisitionLineItem" runat="server" LabelText="Line item" LabelOffset="100" Bind="IssueTransaction.RequisitionLineItem.LineItem" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="GroupBox1" runat="server" Title="Charge to (one of)">
		<div><wx:EditBox id="ebWorkOrderNumber" runat="server" LabelText="Work order" LabelOffset="150" HasPopupButton="true" Rule="OnPopupWorkOrder" Bind="IssueTransaction.WorkOrder.WorkOrderNumber" /></div>
		<div><wx:EditBox id="ebGroupProjectNumber" runat="server" LabelText="Group project" LabelOffset="150" HasPopupButton="true" Rule="OnPopupGroupProject" Bind="IssueTransaction.GroupProject.GroupProjectKey" /></div>
		<div><wx:EditBox id="ebServiceNumber" runat="server" LabelText="Service request" LabelOffset="150" HasPopupButton="true" Rule="OnPopupServiceRequest" Bind="IssueTransaction.ServiceRequestNumber.ServiceRequestNumber" /></div>
		<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
		<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="IssueTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="PreSaveIssue" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
