<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p>There is not enough of this part available at this location for the quantity to transfer.</p>
		<p><wx:TextTemplate id="ttAvailableTFR" runat="server" Template="{0} {1}"><wx:Label id="lblAvailableCaption" runat="server" Text="Quantity available:" /><wx:Label id="lblAvailable" runat="server" /></wx:TextTemplate></p>
		<p><wx:TextButton id="tbTransferAvailable" runat="server" Text="Transfer the quantity available" Rule="TransferAvailable" /></p>
		<p><wx:TextButton id="tbTransferFromOther" runat="server" Text="Transfer from another location" Rule="TransferFromOther" /></p>
		<p><wx:TextButton id="tbCancel" runat="server" Text="Cancel the transfer" Rule="CancelTransaction" /></p>
	</wx:GroupBox>
</form>
</body>
</html>
