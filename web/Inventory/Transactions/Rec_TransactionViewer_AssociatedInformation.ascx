<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Rec_TransactionViewer_AssociatedInformation" %>
<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReceiptTransaction.Quantity" /></div>
<div><wx:EditBox id="ebUnitOfIssue" runat="server" LabelText="Unit of purchase" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.PurchaseOrderItem.UnitOfPurchase.Code" /></div>
<div><wx:EditBox id="ebPartsReceived" runat="server" LabelText="Parts received" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReceiptTransaction.NumberReceived" /></div>
<div><wx:EditBox id="ebUnitCost" runat="server" LabelText="Unit cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="ReceiptTransaction.UnitCost" /></div>
<div><wx:EditBox id="ebTotalCost" runat="server" LabelText="Total cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="ReceiptTransaction.TotalCost" /></div>
<div><wx:EditBox id="ebAreaAvgCost" runat="server" LabelText="Average cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="ReceiptTransaction.StockInformation.AverageCost" /></div>
<div><wx:EditBox id="ebQuotedCostForPO" runat="server" LabelText="Quoted cost (PO)" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="ReceiptTransaction.PurchaseOrderItem.UnitCost" /></div>
<div><wx:EditBox id="ebQtyOrdered" runat="server" LabelText="Quantity ordered" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReceiptTransaction.PurchaseOrderItem.QuantityOrdered" /></div>
<div><wx:EditBox id="ebQtyPerUOP" runat="server" LabelText="Quantity per unit" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReceiptTransaction.PurchaseOrderItem.QuantityPerUOP" /></div>
<div><wx:EditBox id="ebBackOrderQty" runat="server" LabelText="Back order quantity" LabelOffset="150" ReadOnly="true" /></div>
<div><wx:EditBox id="ebPackingSlipNumber" runat="server" LabelText="Packing slip" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.PackSlipNumber" /></div>
<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Delivered to" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.TransactionLocation" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="ReceiptTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Received by (employee)" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.TransactionBy.EmployeeID" /></div>
<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<wx:EditBox id="ebSourceBudgetNo" runat="server" ReadOnly="true" Bind="ReceiptTransaction.SourceBudgetKey.Code" /></div>
<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<wx:EditBox id="ebDestBudgetNo" runat="server" ReadOnly="true" Bind="ReceiptTransaction.DestinationBudgetKey.Code" /></div>
