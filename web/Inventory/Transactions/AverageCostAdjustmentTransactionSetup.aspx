<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.AverageCostAdjustmentTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Average Cost Adjustment Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Average cost adjustment">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="AverageCostAdjustmentTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="AverageCostAdjustmentTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="AverageCostAdjustmentTransaction.StockInformation.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:DropDownBox id="DDBAdjustmentType" runat="server" DefaultValue="NEW" Bind="AverageCostAdjustmentTransaction.AdjustmentType">
			<asp:ListItem Text="Set the average cost to the unit cost" Value="NEW" />
			<asp:ListItem Text="Change the average cost by the unit cost" Value="CHG" />
		</wx:DropDownBox></div>
		<div><wx:EditBox id="ebUnitCost" runat="server" LabelText="Unit cost" LabelOffset="150" Required="true" DecimalPlaces="2" Bind="AverageCostAdjustmentTransaction.UnitCost" /></div>
		<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="AverageCostAdjustmentTransaction.Reason" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="AverageCostAdjustmentTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Adjusted by (employee)" LabelOffset="150" Bind="AverageCostAdjustmentTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
		<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="AverageCostAdjustmentTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="SaveCostAdjustment" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
