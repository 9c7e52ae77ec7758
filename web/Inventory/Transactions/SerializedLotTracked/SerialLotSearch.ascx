<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<div>Transaction Type <wx:DropDownBox id="DDBTransactionType" runat="server" Bind="TransactionListing.TransactionType" /></div>
	<wx:EditBox id="ebPartNo" runat="server" LabelText="Part Number" LabelOffset="110" HasPopupButton="true" Rule="OpenPartPopup" Bind="LotTransaction.StockInformation.Part.PartNumber" />
	<wx:EditBox id="ebStockArea" runat="server" LabelText="Stock Area" LabelOffset="110" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="LotTransaction.StockInformation.StockArea.StockArea" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Columns="LotTransaction.Lot.SerialNumber, LotTransaction.Lot.LotNumber, LotTransaction.Lot.ExpirationDate, LotTransaction.StockInformation.Part.PartNumber, LotTransaction.StockInformation.StockArea.StockArea, LotTransaction.StockInformation.StockLocation.LocationName, LotTransaction.Quantity, TransactionListing.TransactionNumber, TRNTYPE, TransactionListing.TransactionDateTime" />
</wx:SearchGridLayout>
