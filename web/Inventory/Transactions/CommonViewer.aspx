<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:UserControlContainer id="UCCViewer" runat="server" />
	<wx:GroupBox id="btReports" runat="server" Title="Reports">
		<wx:Label id="ADJ" runat="server" Text="Adjustment transaction report" />
		<wx:Label id="REC" runat="server" Text="Receipt transaction report" />
		<wx:Label id="ASS" runat="server" Text="Assemble transaction report" />
		<wx:Label id="DIS" runat="server" Text="Disassemble transaction report" />
		<wx:Label id="RES" runat="server" Text="Reserve transaction report" />
		<wx:Label id="TFR" runat="server" Text="Transfer transaction report" />
		<wx:Label id="ISS" runat="server" Text="Issue transaction report" />
		<wx:Label id="DIR" runat="server" Text="Direct shipment transaction report" />
		<wx:Label id="CAD" runat="server" Text="Average cost adjustment transaction report" />
		<wx:Label id="RFI" runat="server" Text="Return from issue transaction report" />
		<wx:Label id="RTV" runat="server" Text="Return to vendor transaction report" />
		<wx:Label id="RFD" runat="server" Text="Return from direct shipment transaction report" />
		<wx:Label id="RFR" runat="server" Text="Return from reserve transaction report" />
		<wx:Label id="REV" runat="server" Text="Reverse transaction report" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnPrevious" runat="server" Text="Previous" Rule="InfoPrevious" />
		<wx:Button id="btnNext" runat="server" Text="Next" Rule="InfoNext" />
		<wx:Button id="btnUpdate" runat="server" Text="Update" Rule="UpdateTransaction" />
	</p>
</form>
</body>
</html>
