<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p>None of this part is available at this location.</p>
		<p><wx:TextButton id="tbTransferFromOther" runat="server" Text="Transfer from another location" Rule="TransferFromOther" /></p>
		<p><wx:TextButton id="tbCancel" runat="server" Text="Cancel the transfer" Rule="CancelTransaction" /></p>
	</wx:GroupBox>
</form>
</body>
</html>
