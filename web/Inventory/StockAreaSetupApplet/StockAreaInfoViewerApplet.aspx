<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Stock Area</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Title="Stock Area">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="StockArea.StockArea" /></div>
	</wx:GroupBox>
</form>
</body>
</html>
