<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.RequisitionLineItemPopup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" HasPopupButton="true" Rule="OpenPartPopup" Bind="LineItemSingle.Part.PartNumber" />
	<wx:EditBox id="ebWorkOrder" runat="server" LabelText="Work Order" LabelOffset="110" HasPopupButton="true" Rule="OnWorkOrderPopup" Bind="LineItemSingle.Requisition.WorkOrder.WorkOrderNumber" />
	<wx:EditBox id="ebGroupProject" runat="server" LabelText="Group Project" LabelOffset="110" HasPopupButton="true" Rule="OnPopupGroupProject" Bind="LineItemSingle.Requisition.GroupProject.GroupProjectKey" />
	<wx:EditBox id="ebServiceRequest" runat="server" LabelText="Service Request" LabelOffset="110" HasPopupButton="true" Rule="OnPopupServiceRequest" Bind="LineItemSingle.Requisition.ServiceRequest.ServiceRequestNumber" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="OnSelect" Columns="LineItemSingle.LineItemSingleKey, LineItemSingle.Requisition.RequisitionKey, LineItemSingle.LineItem, LineItemSingle.Part.PartNumber, LineItemSingle.Quantity, LineItemSingle.QuantityIssued, LineItemSingle.Status" />
	<wx:Button id="btnSelect" runat="server" Text="Select" Rule="OnSelect" />
</wx:SearchGridLayout>
