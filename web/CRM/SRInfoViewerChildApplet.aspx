<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Service Request</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Title="Service Request">
		<div><wx:EditBox id="ebServiceNumber" runat="server" LabelText="Service request" LabelOffset="150" ReadOnly="true" Bind="ServiceRequest.ServiceRequestNumber" /></div>
	</wx:GroupBox>
</form>
</body>
</html>
