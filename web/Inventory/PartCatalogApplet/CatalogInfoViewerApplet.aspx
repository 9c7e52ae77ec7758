<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Part</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Title="Part">
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" ReadOnly="true" Bind="PartCatalog.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" Bind="PartCatalog.Description" /></div>
	</wx:GroupBox>
</form>
</body>
</html>
