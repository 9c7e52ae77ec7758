<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Iss_TransactionViewer_Information" %>
<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="IssueTransaction.Quantity" />
	<wx:EditBox id="ebUnitOfIssue" runat="server" LabelText="Unit of issue" LabelOffset="100" ReadOnly="true" Bind="IssueTransaction.UnitOfIssue.Code" /></div>
<div><wx:EditBox id="ebPartsIssued" runat="server" LabelText="Parts issued" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="IssueTransaction.PartsIssued" /></div>
<div><wx:EditBox id="ebTotalCost" runat="server" LabelText="Unit cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="IssueTransaction.UnitCost" /></div>
<div><wx:Label id="lblResTransNumber" runat="server" Text="Reservation" InfoViewer="OnReserveTransactionInfoViewer" Bind="IssueTransaction.ReservedTransactionNumber.TransactionNumber" />
	<wx:EditBox id="ebResTransNumber" runat="server" ReadOnly="true" Bind="IssueTransaction.ReservedTransactionNumber.TransactionNumber" /></div>
<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Delivered to" LabelOffset="150" ReadOnly="true" Bind="IssueTransaction.TransactionLocation" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="IssueTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Issued by (employee)" LabelOffset="150" ReadOnly="true" Bind="IssueTransaction.TransactionBy.EmployeeID" /></div>
<div><wx:EditBox id="ebRecEmployee" runat="server" LabelText="Received by" LabelOffset="150" ReadOnly="true" Bind="IssueTransaction.ReceivedBy" /></div>
<div><wx:Label id="lblWorkOrderNumber" runat="server" Text="Work order" InfoViewer="OnWorkOrderInfoViewer" Bind="IssueTransaction.WorkOrder.WorkOrderNumber" />
	<wx:EditBox id="ebWorkOrderNumber" runat="server" ReadOnly="true" Bind="IssueTransaction.WorkOrder.WorkOrderNumber" /></div>
<div><wx:Label id="lblGroupProjectNumber" runat="server" Text="Group project" InfoViewer="OnGroupProjectInfoViewer" Bind="IssueTransaction.GroupProject.GroupProjectKey" />
	<wx:EditBox id="ebGroupProjectNumber" runat="server" ReadOnly="true" Bind="IssueTransaction.GroupProject.GroupProjectKey" /></div>
<div><wx:Label id="lblServiceNumber" runat="server" Text="Service request" InfoViewer="OnServiceRequestInfoViewer" Bind="IssueTransaction.ServiceRequestNumber.ServiceRequestNumber" />
	<wx:EditBox id="ebServiceNumber" runat="server" ReadOnly="true" Bind="IssueTransaction.ServiceRequestNumber.ServiceRequestNumber" /></div>
<div><wx:EditBox id="ebRequisition" runat="server" LabelText="Requisition" LabelOffset="150" HasPopupButton="true" Rule="OnRequisitionPopup" Bind="IssueTransaction.RequisitionLineItem.Requisition.RequisitionKey" />
	<wx:EditBox id="ebRequisitionLineItem" runat="server" LabelText="Line item" LabelOffset="100" Bind="IssueTransaction.RequisitionLineItem.LineItem" /></div>
<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<wx:EditBox id="ebSourceBudgetNo" runat="server" ReadOnly="true" Bind="IssueTransaction.SourceBudgetKey.Code" /></div>
<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<wx:EditBox id="ebDestBudgetNo" runat="server" ReadOnly="true" Bind="IssueTransaction.DestinationBudgetKey.Code" /></div>
