<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebPurchaseOrder" runat="server" LabelText="Purchase Order" LabelOffset="110" Bind="PurchaseOrderDelivery.PurchaseOrder.PurchaseOrderKey" />
	<wx:EditBox id="SearchEdit_ebPOLineItem" runat="server" LabelText="Line Item" LabelOffset="110" Bind="PurchaseOrderDelivery.PurchaseOrderLineItem.POLineNumber" />
	<wx:EditBox id="SearchEdit_ebPODelivery" runat="server" LabelText="Delivery" LabelOffset="110" Bind="PurchaseOrderDelivery.DeliveryNumber" />
	<wx:EditBox id="SearchEdit_ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" HasPopupButton="true" Rule="OpenPartPopup" Bind="PurchaseOrderDelivery.PurchaseOrderLineItem.PartCatalog.PartNumber" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdPOLineItemSearch" runat="server" Rule="OnSelect" Columns="PurchaseOrderDelivery.PurchaseOrderDeliveryKey, PurchaseOrderDelivery.PurchaseOrder.PurchaseOrderKey, PurchaseOrderDelivery.PurchaseOrderLineItem.PartCatalog.PartNumber, PurchaseOrderDelivery.PurchaseOrderLineItem.POLineNumber, PurchaseOrderDelivery.DeliveryNumber, PurchaseOrderDelivery.Quantity, PurchaseOrderDelivery.QuantityReceived" />
</wx:SearchGridLayout>
