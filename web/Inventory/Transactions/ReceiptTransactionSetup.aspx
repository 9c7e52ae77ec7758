<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ReceiptTransactionSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Receipt Transaction</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAssociated" runat="server" Title="Receipt">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="ReceiptTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" HasPopupButton="true" Rule="OpenLocationPopup" Bind="ReceiptTransaction.StockInformation.StockLocation.LocationName" /></div>
		<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Part number" LabelOffset="150" Required="true" HasPopupButton="true" Rule="OpenPartPopup" OnChangeRule="OnPartNumberTextChanged" Bind="ReceiptTransaction.Part.PartNumber" /></div>
		<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebPurchaseOrder" runat="server" LabelText="Purchase order" LabelOffset="150" HasPopupButton="true" Rule="OnPOLineItemPopup" Bind="ReceiptTransaction.PurchaseOrder.PurchaseOrderKey" />
			<wx:EditBox id="ebPOLineItem" runat="server" LabelText="Line item" LabelOffset="100" OnChangeRule="OnPOLineItemChanged" Bind="ReceiptTransaction.PurchaseOrderItem.POLineNumber" />
			<wx:EditBox id="ebPODelivery" runat="server" LabelText="Delivery" LabelOffset="100" Bind="ReceiptTransaction.PurchaseOrderDelivery.DeliveryNumber" /></div>
		<div><wx:EditBox id="ebQtyOrdered" runat="server" LabelText="Quantity ordered" LabelOffset="150" ReadOnly="true" />
			<wx:EditBox id="ebBackOrderQty" runat="server" LabelText="Back ordered" LabelOffset="100" ReadOnly="true" />
			<wx:EditBox id="ebQuotedCostForPO" runat="server" LabelText="Quoted cost" LabelOffset="100" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" Required="true" FormatType="Quantity" OnChangeRule="CalculateTotalCost" Bind="ReceiptTransaction.Quantity" />
			<wx:EditBox id="ebUnitOfIssue" runat="server" LabelText="Unit of issue" LabelOffset="100" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebUnitCost" runat="server" LabelText="Unit cost" LabelOffset="150" OnChangeRule="CalculateTotalCost" Bind="ReceiptTransaction.UnitCost" />
			<wx:EditBox id="ebTotalCost" runat="server" LabelText="Total cost" LabelOffset="100" ReadOnly="true" />
			<wx:EditBox id="ebAreaAvgCost" runat="server" LabelText="Area average cost" LabelOffset="100" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebPartsReceived" runat="server" LabelText="Parts received" LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Delivered to" LabelOffset="150" Bind="ReceiptTransaction.TransactionLocation" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="ReceiptTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Received by (employee)" LabelOffset="150" Bind="ReceiptTransaction.TransactionBy.EmployeeID" /></div>
		<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
		<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbVendorInfo" runat="server" Title="Vendor">
		<div><wx:EditBox id="ebVendor" runat="server" LabelText="Vendor" LabelOffset="150" HasPopupButton="true" Rule="OnVendorPopup" Bind="ReceiptTransaction.Vendor.Code" /></div>
		<div><wx:EditBox id="ebVendorCatalog" runat="server" LabelText="Vendor part number" LabelOffset="150" HasPopupButton="true" Rule="OnVendorCatalogPopup" />
			<wx:EditBox id="ebVendorPartNumber" runat="server" Visible="false" /></div>
		<div><wx:EditBox id="ebUnitOfPurchase" runat="server" LabelText="Unit of purchase" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.PurchaseOrderItem.UnitOfPurchase.Code" />
			<wx:EditBox id="ebQtyPerUOP" runat="server" LabelText="Quantity per unit" LabelOffset="100" FormatType="Quantity" Bind="ReceiptTransaction.QuantityPerUnitOfPurchase" /></div>
		<div><wx:EditBox id="ebManufacturer" runat="server" LabelText="Manufacturer" LabelOffset="150" HasPopupButton="true" Rule="OnManufacturerPopup" Bind="ReceiptTransaction.Manufacturer.Code" />
			<wx:EditBox id="ebManufPartNumber" runat="server" LabelText="Manufacturer part no." LabelOffset="150" ReadOnly="true" /></div>
		<div><wx:EditBox id="ebPackingSlipNumber" runat="server" LabelText="Packing slip" LabelOffset="150" Bind="ReceiptTransaction.PackSlipNumber" /></div>
		<div><wx:EditBox id="ebCarrier" runat="server" LabelText="Carrier" LabelOffset="150" Bind="ReceiptTransaction.Carrier" />
			<wx:EditBox id="ebContainer" runat="server" LabelText="Container" LabelOffset="100" Bind="ReceiptTransaction.Container" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="4" Columns="60" Bind="ReceiptTransaction.Comments" />
	</wx:GroupBox>
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="PreSaveReceipt" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="CloseIssueTransaction" />
	</p>
</form>
</body>
</html>
