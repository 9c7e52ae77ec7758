<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebWorkOrderNumber" runat="server" LabelText="Work Order" LabelOffset="110" Bind="WorkOrder.WorkOrderNumber" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="WorkOrder.WorkOrderNumber" />
</wx:SearchGridLayout>
