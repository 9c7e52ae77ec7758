<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Adj_TransactionViewer_Information" %>
<div><wx:EditBox id="ebQtyOnHand" runat="server" LabelText="Quantity on hand now" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="AdjustmentTransaction.StockInformation.QuantityOnHand" /></div>
<div><wx:EditBox id="ebAdjustmentQty" runat="server" LabelText="Adjusted by" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="AdjustmentTransaction.AdjustmentQuantity" /></div>
<div><wx:EditBox id="ebUnitCost" runat="server" LabelText="Unit cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="AdjustmentTransaction.UnitCost" /></div>
<div><wx:EditBox id="ebTotalCostOfAdj" runat="server" LabelText="Total cost of adjustment" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="AdjustmentTransaction.TotalCostOfAdjustment" /></div>
<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="AdjustmentTransaction.Reason" /></div>
<div><wx:EditBox id="ebAuditNumber" runat="server" LabelText="Audit number" LabelOffset="150" ReadOnly="true" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="AdjustmentTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" ReadOnly="true" Bind="AdjustmentTransaction.TransactionBy.EmployeeID" /></div>
<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
