<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p>The quantity to return is more than the direct shipment has left to return.</p>
		<p><wx:TextTemplate id="ttDirShipQty" runat="server" Template="{0} {1}"><wx:Label id="lblDirShipQtyCaption" runat="server" Text="Quantity left on the direct shipment:" /><wx:Label id="lblDirShipQty" runat="server" /></wx:TextTemplate></p>
		<p><wx:TextButton id="tbReturnOriginalQty" runat="server" Text="Return the quantity left on the direct shipment" Rule="ReturnOriginalDirectShipment" /></p>
		<p><wx:TextButton id="tbCancel" runat="server" Text="Cancel the return" Rule="CancelTransaction" /></p>
	</wx:GroupBox>
</form>
</body>
</html>
