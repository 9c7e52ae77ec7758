<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.TransactionLookup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<div>Transaction Type <wx:DropDownBox id="DDBTransactionType" runat="server" Bind="TransactionListing.TransactionType" /></div>
	<wx:EditBox id="ebStockArea" runat="server" LabelText="Stock Area" LabelOffset="110" HasPopupButton="true" Rule="OpenStockAreaPopup" />
	<wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="110" HasPopupButton="true" Rule="StockLocationPopup" />
	<wx:EditBox id="ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" HasPopupButton="true" Rule="OpenPartPopup" Bind="TransactionListing.Part.PartNumber" />
	<wx:EditBox id="ebEmployeeID" runat="server" LabelText="Employee" LabelOffset="110" Bind="TransactionListing.TransactionBy.EmployeeID" />
	<div>Transaction date from / to <wx:SearchRange id="SearchRange1" runat="server" Bind="TransactionListing.TransactionDateTime" /></div>
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdTransactionLookup" runat="server" Rule="OpenRowViewer" InfoViewer="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Columns="TransactionListing.TransactionNumber, TRNTYPE, TransactionListing.TransactionDateTime, TransactionListing.StockArea.StockArea, SRCBGTNO, TransactionListing.DestinationStockArea.StockArea, DSTBGTNO, TransactionListing.Part.PartNumber, TransactionListing.Part.Description, TransactionListing.Quantity, TransactionListing.UnitCost, STKLOCKEY, STKLOCKEY1" />
</wx:SearchGridLayout>
