<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebStockArea" runat="server" LabelText="Stock Area" LabelOffset="110" Bind="StockArea.StockArea" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="StockArea.StockArea, StockArea.LocationsRequired" />
</wx:SearchGridLayout>
