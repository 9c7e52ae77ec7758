<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:Grid id="gdSerialized" runat="server" Title="Serial numbers" />
