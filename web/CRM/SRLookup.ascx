<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebServiceNumber" runat="server" LabelText="Service Request" LabelOffset="110" Bind="ServiceRequest.ServiceRequestNumber" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="ServiceRequest.ServiceRequestNumber" />
</wx:SearchGridLayout>
