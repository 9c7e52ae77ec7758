<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" />
</wx:SearchGridLayout>
