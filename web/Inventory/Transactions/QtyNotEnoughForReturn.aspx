<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p>There is not enough of this part on hand at this location for the quantity to return.</p>
		<p><wx:TextTemplate id="ttQtyOnHand" runat="server" Template="{0} {1}"><wx:Label id="lblQtyOnHandCaption" runat="server" Text="Quantity on hand:" /><wx:Label id="lblQtyOnHand" runat="server" /></wx:TextTemplate></p>
		<p><wx:TextButton id="tbReturnAll" runat="server" Text="Return all that is on hand" Rule="ReturnAll" /></p>
		<p><wx:TextButton id="tbCancel" runat="server" Text="Cancel the return" Rule="CancelTransaction" /></p>
	</wx:GroupBox>
</form>
</body>
</html>
