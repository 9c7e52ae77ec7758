<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.InvoiceCostLookup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="ebInvoiceNumber" runat="server" LabelText="Invoice number" LabelOffset="110" HasPopupButton="true" Rule="OnInvoiceNumberPopup" Bind="InvoiceCost.InvoiceNumber" />
	<wx:EditBox id="ebVendor" runat="server" LabelText="Vendor" LabelOffset="110" HasPopupButton="true" Rule="OnVendorPopup" Bind="InvoiceCost.Vendor.Code" />
	<div>Invoice received from / to <wx:SearchRange id="srTranDate" runat="server" /></div>
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="OpenRowViewer" InfoViewer="Welririx.Inventory.Transactions.InvoiceCostInfoViewerApplet" Columns="InvoiceCost.InvoiceKey, InvoiceCost.InvoiceNumber, InvoiceCost.Vendor.Code, InvoiceCost.InvoiceReceivedDate, InvoiceCost.IsDistributed" />
</wx:SearchGridLayout>
