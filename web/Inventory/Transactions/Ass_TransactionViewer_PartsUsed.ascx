<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:Grid id="gdStockInformation" runat="server" Title="Parts used" Rule="OpenSerialLotPartInfo" />
