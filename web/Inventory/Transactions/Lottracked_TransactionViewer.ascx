<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:Grid id="gdLotTracked" runat="server" Title="Lots" />
