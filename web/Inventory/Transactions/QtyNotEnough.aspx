<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.QtyNotEnough" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Choose an option</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server">
		<p><wx:TextTemplate id="TextTemplate1" runat="server" Template="There is not enough of this part in stock at this location for the quantity to issue." /></p>
		<p><wx:TextTemplate id="ttAvailableISS" runat="server" Template="{0} {1} {2}"><wx:Label id="lblAvailableCaption" runat="server" Text="Quantity available:" /><wx:Label id="lblAvailable" runat="server" /><wx:Label id="lblAvailableUnit" runat="server" /></wx:TextTemplate></p>
		<p><wx:TextButton id="tbNotEnoughQuantities" runat="server" Text="Issue the quantity available" Rule="IssueAvailable" /></p>
		<p><wx:TextButton id="tbIssueFromOther" runat="server" Text="Issue from another location" Rule="IssueFromOther" /></p>
		<p><wx:TextButton id="tbIssueSubPart" runat="server" Text="Issue a substitute part" Rule="IssueSubPart" /></p>
		<p><wx:TextTemplate id="TextTemplate3" runat="server" Template="{0} (the stock on hand goes below zero)"><wx:Label id="lblIssueAll" runat="server" Text="Issue the whole quantity" InfoViewer="IssueAll" /></wx:TextTemplate></p>
		<p><wx:TextTemplate id="TextTemplate4" runat="server" Template="{0}"><wx:Label id="lblCancel" runat="server" Text="Cancel the issue" InfoViewer="CancelTransaction" /></wx:TextTemplate></p>
	</wx:GroupBox>
</form>
</body>
</html>
