<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebManufacturer" runat="server" LabelText="Manufacturer" LabelOffset="110" Bind="Manufacturer.Code" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="Manufacturer.Code" />
</wx:SearchGridLayout>
