<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.InfoViewer_AdditionalCosts" %>
<div><wx:EditBox id="ebAdditionalCost" runat="server" LabelText="Additional cost" LabelOffset="150" Bind="InvoiceCost.AdditionalCost" /></div>
<wx:Grid id="gdAdditionalCosts" runat="server" Bind="InvoiceCost.InvoiceReceipt" Columns="InvoiceReceipt.InvoiceReceiptKey, InvoiceReceipt.TransactionNumber.TransactionNumber, InvoiceReceipt.Part.PartNumber, InvoiceReceipt.AdjustedAdditionalCost" />
