<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Tfr_TransactionViewer_Information" %>
<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="TransferTransaction.Quantity" /></div>
<div><wx:EditBox id="ebTotalCost" runat="server" LabelText="Unit cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="TransferTransaction.UnitCost" /></div>
<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="TransferTransaction.TransferReason" /></div>
<div><wx:EditBox id="ebRecEmployee" runat="server" LabelText="Received by" LabelOffset="150" ReadOnly="true" Bind="TransferTransaction.ReceivedBy" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="TransferTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" ReadOnly="true" Bind="TransferTransaction.TransactionBy.EmployeeID" /></div>
<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<wx:EditBox id="ebSourceBudgetNo" runat="server" ReadOnly="true" Bind="TransferTransaction.SourceBudgetKey.Code" /></div>
<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<wx:EditBox id="ebDestBudgetNo" runat="server" ReadOnly="true" Bind="TransferTransaction.DestinationBudgetKey.Code" /></div>
