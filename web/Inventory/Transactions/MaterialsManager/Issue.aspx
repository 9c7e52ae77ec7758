<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Issue</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Issue">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="IssueTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="IssueTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebRecEmployee" runat="server" LabelText="Received by" LabelOffset="150" Bind="IssueTransaction.ReceivedBy" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="GroupBox1" runat="server" Title="Charge to (one of)">
		<div><wx:EditBox id="ebWorkOrderNumber" runat="server" LabelText="Work order" LabelOffset="150" HasPopupButton="true" Rule="OnPopupWorkOrder" Bind="IssueTransaction.WorkOrder.WorkOrderNumber" /></div>
		<div><wx:EditBox id="ebGroupProjectNumber" runat="server" LabelText="Group project" LabelOffset="150" HasPopupButton="true" Rule="OnPopupGroupProject" Bind="IssueTransaction.GroupProject.GroupProjectKey" /></div>
		<div><wx:EditBox id="ebServiceNumber" runat="server" LabelText="Service request" LabelOffset="150" HasPopupButton="true" Rule="OnPopupServiceRequest" Bind="IssueTransaction.ServiceRequestNumber.ServiceRequestNumber" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="IssueTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gIssue" runat="server" Title="Items to issue" CanEdit="true" EditColumns="gcIssueQty,gcReserveTransactionNumber,gcRequisition,gcLineItemNumber" RowEditRule="OnRowEdit"
		CellPopupRules="gcReserveTransactionNumber:OnReserveTransactionPopup,gcRequisition:OnRequisitionPopup" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerPreSaveIssue" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
