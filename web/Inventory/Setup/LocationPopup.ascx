<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebStockArea" runat="server" LabelText="Stock Area" LabelOffset="110" Bind="StockLocation.StockArea.StockArea" />
	<wx:EditBox id="SearchEdit_ebLocationName" runat="server" LabelText="Location" LabelOffset="110" Bind="StockLocation.LocationName" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="StockLocation.LocationName, StockLocation.StockArea.StockArea" />
</wx:SearchGridLayout>
