<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebStockArea" runat="server" LabelText="Stock Area" LabelOffset="110" Bind="StockInformation.StockArea.StockArea" />
	<wx:EditBox id="SearchEdit_ebLocationName" runat="server" LabelText="Location" LabelOffset="110" Bind="StockInformation.StockLocation.LocationName" />
	<wx:EditBox id="SearchEdit_ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" Bind="StockInformation.Part.PartNumber" />
	<wx:EditBox id="SearchEdit_ebPartDescription" runat="server" LabelText="Description" LabelOffset="110" Bind="StockInformation.Part.Description" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="StockInformation.StockInformationKey, StockInformation.StockArea.StockArea, StockInformation.StockLocation.LocationName, StockInformation.Part.PartNumber, StockInformation.Part.Description, StockInformation.QuantityOnHand" />
</wx:SearchGridLayout>
