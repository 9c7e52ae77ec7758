<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Work Order</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Title="Work Order">
		<div><wx:EditBox id="ebWorkOrderNumber" runat="server" LabelText="Work order" LabelOffset="150" ReadOnly="true" Bind="WorkOrder.WorkOrderNumber" /></div>
	</wx:GroupBox>
</form>
</body>
</html>
