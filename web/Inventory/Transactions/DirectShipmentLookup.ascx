<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.DirectShipmentLookup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="ebStockArea" runat="server" LabelText="Stock Area" LabelOffset="110" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="TransactionListing.StockArea.StockArea" />
	<wx:EditBox id="ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" HasPopupButton="true" Rule="OpenPartPopup" Bind="TransactionListing.Part.PartNumber" />
	<wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="110" Bind="TransactionListing.Part.Description" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="TransactionListing.TransactionNumber, TransactionListing.TransactionDateTime, TransactionListing.StockArea.StockArea, TransactionListing.Part.PartNumber, TransactionListing.Part.Description, TransactionListing.Quantity, TransactionListing.UnitCost" />
</wx:SearchGridLayout>
