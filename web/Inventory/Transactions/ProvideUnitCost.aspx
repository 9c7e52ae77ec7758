<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ProvideUnitCost" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p><wx:TextTemplate id="TextTemplate1" runat="server" Template="The adjustment adds parts: choose their unit cost." /></p>
		<wx:RadioButtonArray id="rbUnitCost" runat="server" OnChangeRule="OnRadioSelected">
			<asp:ListItem Text="Average cost" Value="AVG" />
			<asp:ListItem Text="Area average cost" Value="AAVG" />
			<asp:ListItem Text="Last cost" Value="LRCVD" />
			<asp:ListItem Text="Area last cost" Value="ALRCVD" />
			<asp:ListItem Text="Specify:" Value="SPCY" />
		</wx:RadioButtonArray>
		<p><wx:EditBox id="ebUnitCost" runat="server" LabelText="Unit cost" LabelOffset="100" Enabled="false" /></p>
		<p><wx:TextButton id="tbProvideUnitCost" runat="server" Text="Continue with this unit cost" Rule="ContinueWithUnitCost" /></p>
		<p><wx:TextTemplate id="TextTemplate2" runat="server" Template="{0}"><wx:Label id="lblCancel" runat="server" Text="Cancel the adjustment" InfoViewer="CancelTransaction" /></wx:TextTemplate></p>
	</wx:GroupBox>
</form>
</body>
</html>
