<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.InfoViewer_PartReceipts" %>
<wx:Button id="btnAddPartReceipts" runat="server" Text="Add receipts" Rule="OnAddPartReceipts" />
<wx:Grid id="gdPartReceipts" runat="server" CanAdd="true" CanDelete="true" Rule="OnEditPartReceipts" DeleteRule="OnDeletePartReceipts" Bind="InvoiceCost.InvoiceReceipt" Columns="InvoiceReceipt.InvoiceReceiptKey, InvoiceReceipt.TransactionNumber.TransactionNumber, InvoiceReceipt.Part.PartNumber, InvoiceReceipt.PackingSlipNumber, InvoiceReceipt.Quantity, InvoiceReceipt.UnitCost, InvoiceReceipt.AdjustedAdditionalCost" />
<div><wx:EditBox id="ebTotalUnitCost" runat="server" LabelText="Total unit cost" LabelOffset="150" ReadOnly="true" />
	<wx:EditBox id="ebTotalAdditionalCost" runat="server" LabelText="Total additional cost" LabelOffset="150" ReadOnly="true" /></div>
<div><wx:EditBox id="ebTotalInvoiceCost" runat="server" LabelText="Total invoice cost" LabelOffset="150" ReadOnly="true" />
	<wx:EditBox id="ebTotalCost" runat="server" LabelText="Total cost" LabelOffset="150" ReadOnly="true" /></div>
