<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Adjust</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Adjust">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="StockAdjustmentTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="StockAdjustmentTransaction.Reason" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="StockAdjustmentTransaction.TransactionDateTime" /></div>
		<div>Unit cost of parts added:
			<wx:DropDownBox id="ddbUnitCost" runat="server" DefaultValue="None">
				<asp:ListItem Text="None" Value="None" />
				<asp:ListItem Text="Average cost before the adjustment" Value="AVC" />
				<asp:ListItem Text="Area average cost" Value="AAVC" />
				<asp:ListItem Text="Area last received cost" Value="ALRC" />
				<asp:ListItem Text="Last received cost" Value="LRC" />
			</wx:DropDownBox></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="StockAdjustmentTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gAdjust" runat="server" Title="Items to adjust (type the new quantity on hand)" CanEdit="true" EditColumns="gcQtyOnHand" RowEditRule="OnRowEdit" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerPreSaveAdjust" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
