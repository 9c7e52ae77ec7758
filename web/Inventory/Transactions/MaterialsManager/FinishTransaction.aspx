<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Transactions saved</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<p>Transactions saved: <wx:Label id="lblCount" runat="server" /></p>
	<wx:GroupBox id="gbList" runat="server" Title="Transactions" style="position:relative;min-height:400px" />
	<p>
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
