<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Res_TransactionViewer_Information" %>
<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReserveTransaction.Quantity" /></div>
<div><wx:EditBox id="ebQtyIssued" runat="server" LabelText="Quantity issued" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReserveTransaction.QuantityIssued" /></div>
<div><wx:EditBox id="ebQtyReturned" runat="server" LabelText="Quantity returned" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReserveTransaction.QuantityReturned" /></div>
<div><wx:EditBox id="ebPriority" runat="server" LabelText="Priority" LabelOffset="150" ReadOnly="true" Bind="ReserveTransaction.Priority.Code" /></div>
<div><wx:EditBox id="ebDateNeeded" runat="server" LabelText="Date needed" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="ReserveTransaction.DateNeeded" /></div>
<div><wx:EditBox id="ebDateCompleted" runat="server" LabelText="Date completed" LabelOffset="150" ReadOnly="true" FormatType="Date" /></div>
<div><wx:EditBox id="ebLocation" runat="server" LabelText="Delivered to" LabelOffset="150" ReadOnly="true" Bind="ReserveTransaction.TransactionLocation" /></div>
<div><wx:EditBox id="ebReserveEmployee" runat="server" LabelText="Reserved by" LabelOffset="150" ReadOnly="true" Bind="ReserveTransaction.ReservedBy" /></div>
<div><wx:Label id="lblWorkOrderNumber" runat="server" Text="Work order" InfoViewer="OnWorkOrderInfoViewer" Bind="ReserveTransaction.WorkOrder.WorkOrderNumber" />
	<wx:EditBox id="ebWorkOrderNumber" runat="server" ReadOnly="true" Bind="ReserveTransaction.WorkOrder.WorkOrderNumber" /></div>
<div><wx:Label id="lblGroupProjectNumber" runat="server" Text="Group project" InfoViewer="OnGroupProjectInfoViewer" Bind="ReserveTransaction.GroupProject.GroupProjectKey" />
	<wx:EditBox id="ebGroupProjectNumber" runat="server" ReadOnly="true" Bind="ReserveTransaction.GroupProject.GroupProjectKey" /></div>
<div><wx:Label id="lblServiceNumber" runat="server" Text="Service request" InfoViewer="OnServiceRequestInfoViewer" Bind="ReserveTransaction.ServiceRequestNumber.ServiceRequestNumber" />
	<wx:EditBox id="ebServiceNumber" runat="server" ReadOnly="true" Bind="ReserveTransaction.ServiceRequestNumber.ServiceRequestNumber" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="ReserveTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" ReadOnly="true" Bind="ReserveTransaction.TransactionBy.EmployeeID" /></div>
