<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ReturnFromDirectShipmentTransaction" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Return From Direct Shipment Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAssociated" runat="server" Title="Return from direct shipment">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="ReturnToVendorTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="ReturnToVendorTransaction.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebDirTransNumber" runat="server" LabelText="Direct shipment" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenDirectShipment" OnChangeRule="CalculateTotalCostOfDirect" Bind="ReturnToVendorTransaction.DirectShipmentTransactionNumber.TransactionNumber" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" Required="true" FormatType="Quantity" OnChangeRule="CalculateTotalCostOfDirect" Bind="ReturnToVendorTransaction.Quantity" />
			<wx:EditBox id="ebTotalCost" runat="server" LabelText="Total cost" LabelOffset="100" ReadOnly="true" /></div>
		<div><wx:CheckBox id="cbReopenPO" runat="server" Text="Reopen the purchase order" /></div>
		<div><wx:EditBox id="ebRMANumber" runat="server" LabelText="RMA number" LabelOffset="150" Bind="ReturnToVendorTransaction.RMANumber" /></div>
		<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="ReturnToVendorTransaction.Reason" /></div>
		<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Shipped from" LabelOffset="150" Bind="ReturnToVendorTransaction.TransactionLocation" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReturnToVendorTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Returned by (employee)" LabelOffset="150" Bind="ReturnToVendorTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
		<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="ReturnToVendorTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="PreSaveReturnFromDirectShipment" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
