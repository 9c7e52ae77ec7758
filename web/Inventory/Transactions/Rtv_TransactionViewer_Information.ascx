<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Rtv_TransactionViewer_Information" %>
<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReturnToVendorTransaction.Quantity" /></div>
<div><wx:EditBox id="ebTotalCost" runat="server" LabelText="Unit cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="ReturnToVendorTransaction.UnitCost" /></div>
<div><wx:EditBox id="ebRMANumber" runat="server" LabelText="RMA number" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.RMANumber" /></div>
<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="ReturnToVendorTransaction.Reason" /></div>
<div><wx:EditBox id="ebPOLineItem" runat="server" LabelText="PO line item" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.PurchaseOrderItem.POLineNumber" /></div>
<div><wx:EditBox id="ebReopenPO" runat="server" LabelText="Reopen PO" LabelOffset="150" ReadOnly="true" /></div>
<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Location" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.TransactionLocation" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="ReturnToVendorTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.TransactionBy.EmployeeID" /></div>
<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
