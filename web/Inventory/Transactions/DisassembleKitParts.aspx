<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Disassemble Kit Parts</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:Splitter id="Splitter1" runat="server">
		<wx:GroupBox id="gbTree" runat="server" Title="Kit parts">
			<wx:Tree id="trKitParts" runat="server" Rule="OnClickNodeRule" />
		</wx:GroupBox>
		<wx:GroupBox id="gbStockInfoPanel" runat="server" Title="Stock information">
			<wx:UserControlContainer id="UserControlContainer1" runat="server" />
		</wx:GroupBox>
	</wx:Splitter>
	<p>
		<wx:Button id="btnBack" runat="server" Text="Back" Rule="GetPreviousDisassemblePage" />
		<wx:Button id="button1" runat="server" Text="Finish" Rule="PreSaveDisassembleTran" />
	</p>
</form>
</body>
</html>
