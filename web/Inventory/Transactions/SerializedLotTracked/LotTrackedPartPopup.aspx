<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.LotTrackedPartPopup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Lot-Tracked Part Popup</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Title="Lots in stock">
		<p><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part" LabelOffset="100" ReadOnly="true" /></p>
		<p><wx:TextTemplate id="ttTrackInfo" runat="server" Template="{0} {1} {2}" Visible="false"><wx:Label id="lblUntracked" runat="server" /><wx:Label id="lblConvert" runat="server" InfoViewer="ConvertParts" /><wx:Label id="lblToEnter" runat="server" /></wx:TextTemplate></p>
		<p><wx:EditBox id="ebLotNumber" runat="server" LabelText="Lot number" LabelOffset="100" />
		<wx:EditBox id="ebExpDate" runat="server" LabelText="Expiry date" LabelOffset="100" FormatType="Date" /></p>
		<p><wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" /> <wx:Button id="btnClear" runat="server" Text="Clear" Rule="OnClear" /></p>
		<wx:Grid id="gdSearch" runat="server" CanEdit="true" UpdateRule="OnQuantityUpdate" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSelect" runat="server" Text="Select" Rule="OnSelect" />
		<wx:Button id="btnCancel" runat="server" Text="Cancel" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
