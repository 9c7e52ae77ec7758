<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.SerializedLotTrackedPart" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Serialized/Lot Tracked Part</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Title="Serial and lot numbers of the parts" style="position:relative;height:320px;overflow:auto">
		<p><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part" LabelOffset="100" ReadOnly="true" /></p>
		<div style="position:absolute;top:64px;left:10px">Serial number</div>
		<div style="position:absolute;top:64px;left:165px">Lot number</div>
		<div style="position:absolute;top:64px;left:320px">Expiry date</div>
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="OnSave" />
		<wx:Button id="btnCancel" runat="server" Text="Cancel" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
