<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.AdjustmentTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Adjustment Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Adjustment">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="AdjustmentTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="AdjustmentTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="AdjustmentTransaction.StockInformation.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebQtyOnHand" runat="server" LabelText="Quantity on hand" LabelOffset="150" Required="true" FormatType="Quantity" OnChangeRule="GetTheAdjustedQty" Bind="AdjustmentTransaction.Quantity" /></div>
		<div><wx:EditBox id="ebAdjustmentQty" runat="server" LabelText="Adjustment" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="AdjustmentTransaction.AdjustmentQuantity" /></div>
		<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="AdjustmentTransaction.Reason" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="AdjustmentTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Adjusted by (employee)" LabelOffset="150" Bind="AdjustmentTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
		<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="AdjustmentTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="PreSaveAdjustment" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
