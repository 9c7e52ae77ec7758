<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p>The quantity to return is more than the reservation holds.</p>
		<p><wx:TextTemplate id="ttOriginalQty" runat="server" Template="{0} {1} {2}"><wx:Label id="lblOriginalCaption" runat="server" Text="Quantity reserved:" /><wx:Label id="lblOriginalQty" runat="server" /><wx:Label id="lblOriginalUnit" runat="server" /></wx:TextTemplate></p>
		<p><wx:TextButton id="tbReturnOriginal" runat="server" Text="Return the quantity reserved" Rule="ReturnOriginalReserveQty" /></p>
		<p><wx:TextButton id="tbCancel" runat="server" Text="Cancel the return" Rule="CancelTransaction" /></p>
	</wx:GroupBox>
</form>
</body>
</html>
