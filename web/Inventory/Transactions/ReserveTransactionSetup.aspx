<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ReserveTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Reserve Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Reserve">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="ReserveTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="ReserveTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="ReserveTransaction.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" Required="true" FormatType="Quantity" Bind="ReserveTransaction.Quantity" /></div>
		<div><wx:EditBox id="ebPriority" runat="server" LabelText="Priority" LabelOffset="150" Bind="ReserveTransaction.Priority.Code" /></div>
		<div><wx:EditBox id="ebDateNeeded" runat="server" LabelText="Date needed" LabelOffset="150" FormatType="Date" Bind="ReserveTransaction.DateNeeded" /></div>
		<div><wx:EditBox id="ebLocation" runat="server" LabelText="Deliver to" LabelOffset="150" Bind="ReserveTransaction.TransactionLocation" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReserveTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Entered by (employee)" LabelOffset="150" Bind="ReserveTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:EditBox id="ebReserveEmployee" runat="server" LabelText="Reserved by" LabelOffset="150" Bind="ReserveTransaction.ReservedBy" /></div>
		<div><wx:EditBox id="ebRequisition" runat="server" LabelText="Requisition" LabelOffset="150" HasPopupButton="true" Rule="OnRequisitionPopup" Bind="ReserveTransaction.RequisitionLineItem.Requisition.RequisitionKey" />
			<wx:EditBox id="ebRequisitionLineItem" runat="server" LabelText="Line item" LabelOffset="100" Bind="ReserveTransaction.RequisitionLineItem.LineItem" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="GroupBox1" runat="server" Title="Reserve for (one of)">
		<div><wx:EditBox id="ebWorkOrderNumber" runat="server" LabelText="Work order" LabelOffset="150" HasPopupButton="true" Rule="OnPopupWorkOrder" Bind="ReserveTransaction.WorkOrder.WorkOrderNumber" /></div>
		<div><wx:EditBox id="ebGroupProjectNumber" runat="server" LabelText="Group project" LabelOffset="150" HasPopupButton="true" Rule="OnPopupGroupProject" Bind="ReserveTransaction.GroupProject.GroupProjectKey" /></div>
		<div><wx:EditBox id="ebServiceNumber" runat="server" LabelText="Service request" LabelOffset="150" HasPopupButton="true" Rule="OnPopupServiceRequest" Bind="ReserveTransaction.ServiceRequestNumber.ServiceRequestNumber" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="ReserveTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="SaveReserve" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
