<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ShowReverseTransactionLookup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="ebStockArea" runat="server" LabelText="Stock Area" LabelOffset="110" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="TransactionListing.StockArea.StockArea" />
	<wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="110" HasPopupButton="true" Rule="StockLocationPopup" Bind="TransactionListing.StockInformation.StockLocation.LocationName" />
	<wx:EditBox id="ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" HasPopupButton="true" Rule="OpenPartPopup" Bind="TransactionListing.Part.PartNumber" />
	<wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="110" Bind="TransactionListing.Part.Description" />
	<wx:SearchRange id="SearchRange1" runat="server" Bind="TransactionListing.TransactionDateTime" />
	<wx:EditBox id="ebTransactionBy" runat="server" LabelText="Transaction By" LabelOffset="110" Bind="TransactionListing.TransactionBy.EmployeeID" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdTransactionLookup" runat="server" Rule="SelectRow" Columns="TransactionListing.TransactionNumber, TransactionListing.TransactionType, TransactionListing.TransactionDateTime, TransactionListing.StockArea.StockArea, TransactionListing.StockInformation.StockLocation.LocationName, TransactionListing.Part.PartNumber, TransactionListing.Part.Description, TransactionListing.Quantity, TransactionListing.UnitCost" />
</wx:SearchGridLayout>
