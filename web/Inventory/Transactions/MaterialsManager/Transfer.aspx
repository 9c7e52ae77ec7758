<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Transfer</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Transfer">
		<div><wx:EditBox id="ebSourceStockArea" runat="server" LabelText="From stock area" LabelOffset="150" ReadOnly="true" Bind="TransferTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebDestinationStockArea" runat="server" LabelText="To stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OnStockAreaPopup" OnChangeRule="OnDestinationSAUpdate" Bind="TransferTransaction.DestinationArea.StockArea" /></div>
		<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="TransferTransaction.TransferReason" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="TransferTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebRecEmployee" runat="server" LabelText="Received by" LabelOffset="150" Bind="TransferTransaction.ReceivedBy" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="TransferTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gTransfer" runat="server" Title="Items to transfer" CanEdit="true" EditColumns="gcTransferQty,gcDestLocation" RowEditRule="OnRowEdit" CellPopupRules="gcDestLocation:OnLocationPopup" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerPreSaveTransfer" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
