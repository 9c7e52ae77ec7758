<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebPurchaseOrder" runat="server" LabelText="Purchase Order" LabelOffset="110" Bind="PurchaseOrder.PurchaseOrderKey" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="PurchaseOrder.PurchaseOrderKey, PurchaseOrder.Vendor.Code" />
</wx:SearchGridLayout>
