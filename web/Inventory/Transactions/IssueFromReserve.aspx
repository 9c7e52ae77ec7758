<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p>Part of the quantity to issue is reserved.</p>
		<p><wx:TextTemplate id="ttIssueRES" runat="server" Template="{0} {1}"><wx:Label id="lblAvailableCaption" runat="server" Text="Quantity available without the reserved parts:" /><wx:Label id="lblAvailable" runat="server" /></wx:TextTemplate></p>
		<p><wx:TextButton id="tbIssueAll" runat="server" Text="Issue the whole quantity, taking reserved parts" Rule="IssueAll" /></p>
		<p><wx:TextButton id="tbIssueAvailable" runat="server" Text="Issue only the quantity available" Rule="IssueAvailable" /></p>
		<p><wx:TextButton id="tbCancel" runat="server" Text="Cancel the issue" Rule="CancelTransaction" /></p>
	</wx:GroupBox>
</form>
</body>
</html>
