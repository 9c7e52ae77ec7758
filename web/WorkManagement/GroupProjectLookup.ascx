<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebGroupProjectNumber" runat="server" LabelText="Group Project" LabelOffset="110" Bind="GroupProject.GroupProjectKey" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="GroupProject.GroupProjectKey" />
</wx:SearchGridLayout>
