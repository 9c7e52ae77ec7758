<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebLocationName" runat="server" LabelText="Location" LabelOffset="110" Bind="StockInformation.StockLocation.LocationName" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="StockInformation.StockInformationKey, StockInformation.StockLocation.LocationName, StockInformation.QuantityOnHand, StockInformation.AverageCost" />
</wx:SearchGridLayout>
