<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Stock Invoice Cost</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbSummary" runat="server" Title="Invoice saved">
		<div>Invoice <wx:Label id="lblInvoice" runat="server" /> was saved.</div>
	</wx:GroupBox>
	<p>
		<wx:Button id="btnView" runat="server" Text="View invoice" Rule="OpenInfoviewer" />
		<wx:Button id="btnRestart" runat="server" Text="Enter another" Rule="RestartProcess" />
	</p>
</form>
</body>
</html>
