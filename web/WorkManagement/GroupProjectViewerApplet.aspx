<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Group Project</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Title="Group Project">
		<div><wx:EditBox id="ebGroupProjectNumber" runat="server" LabelText="Group project" LabelOffset="150" ReadOnly="true" Bind="GroupProject.GroupProjectKey" /></div>
	</wx:GroupBox>
</form>
</body>
</html>
