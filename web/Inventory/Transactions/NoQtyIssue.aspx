<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p>None of this part is available at this location.</p>
		<p><wx:TextButton id="tbIssueFromOther" runat="server" Text="Issue from another location" Rule="IssueFromOther" /></p>
		<p><wx:TextButton id="tbIssueSubPart" runat="server" Text="Issue a substitute part" Rule="IssueSubPart" /></p>
		<p><wx:TextButton id="tbIssueAll" runat="server" Text="Issue the quantity anyway (the stock on hand goes below zero)" Rule="IssueAll" /></p>
		<p><wx:TextButton id="tbCancel" runat="server" Text="Cancel the issue" Rule="CancelTransaction" /></p>
	</wx:GroupBox>
</form>
</body>
</html>
