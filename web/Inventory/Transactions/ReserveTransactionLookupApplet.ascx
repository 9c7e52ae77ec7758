<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebTransactionNumber" runat="server" LabelText="Reservation" LabelOffset="110" Bind="PartReserveTransaction.TransactionNumber" />
	<wx:EditBox id="SearchEdit_ebReservedBy" runat="server" LabelText="Reserved by" LabelOffset="110" Bind="PartReserveTransaction.ReservedBy" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="PartReserveTransaction.TransactionNumber, PartReserveTransaction.TransactionDateTime, PartReserveTransaction.Quantity, PartReserveTransaction.QuantityIssued, PartReserveTransaction.QuantityReturned, PartReserveTransaction.WorkOrder.WorkOrderNumber, PartReserveTransaction.GroupProject.GroupProjectKey, PartReserveTransaction.ServiceRequestNumber.ServiceRequestNumber, PartReserveTransaction.ReservedBy" />
</wx:SearchGridLayout>
