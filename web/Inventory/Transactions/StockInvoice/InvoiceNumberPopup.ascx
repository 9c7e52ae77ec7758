<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebInvoiceNumber" runat="server" LabelText="Invoice number" LabelOffset="110" Bind="InvoiceCost.InvoiceNumber" />
	<wx:EditBox id="SearchEdit_ebVendor" runat="server" LabelText="Vendor" LabelOffset="110" Bind="InvoiceCost.Vendor.Code" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="OnSelect" Columns="InvoiceCost.InvoiceKey, InvoiceCost.InvoiceNumber, InvoiceCost.Vendor.Code, InvoiceCost.InvoiceReceivedDate" />
</wx:SearchGridLayout>
