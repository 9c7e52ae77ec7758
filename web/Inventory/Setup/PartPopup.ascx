<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" Bind="PartCatalog.PartNumber" />
	<wx:EditBox id="SearchEdit_ebPartDescription" runat="server" LabelText="Description" LabelOffset="110" Bind="PartCatalog.Description" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="PartCatalog.PartNumber, PartCatalog.Description, PartCatalog.StockUnitOfMeasure.Code" />
</wx:SearchGridLayout>
