<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p>Part of the quantity to return is reserved.</p>
		<p><wx:TextButton id="tbReturnAll" runat="server" Text="Return the whole quantity, taking reserved parts" Rule="ReturnAll" /></p>
		<p><wx:TextButton id="tbCancel" runat="server" Text="Cancel the return" Rule="CancelTransaction" /></p>
	</wx:GroupBox>
</form>
</body>
</html>
