<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Serialized/Lot Tracked Parts</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:Grid id="gdSerialLotTrack" runat="server" Bind="LotTransactionCol" Columns="LotTransaction.LotTransactionKey, LotTransaction.Lot.SerialNumber, LotTransaction.Lot.LotNumber, LotTransaction.Quantity, LotTransaction.Lot.ExpirationDate" />
	<p><wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" /></p>
</form>
</body>
</html>
