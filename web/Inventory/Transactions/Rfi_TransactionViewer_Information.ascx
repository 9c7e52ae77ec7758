<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Rfi_TransactionViewer_Information" %>
<div><wx:Label id="lblIssTransNumber" runat="server" Text="Issue" InfoViewer="OnIssueTransactionInfoViewer" Bind="ReturnFromIssueTransaction.FromTransactionNumber.TransactionNumber" />
	<wx:EditBox id="ebIssTransNumber" runat="server" ReadOnly="true" Bind="ReturnFromIssueTransaction.FromTransactionNumber.TransactionNumber" /></div>
<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReturnFromIssueTransaction.Quantity" /></div>
<div><wx:EditBox id="ebUnitOfIssue" runat="server" LabelText="Unit of issue" LabelOffset="150" ReadOnly="true" Bind="ReturnFromIssueTransaction.UnitOfIssue.Code" /></div>
<div><wx:EditBox id="ebPartsReturned" runat="server" LabelText="Parts returned" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReturnFromIssueTransaction.PartsReturned" /></div>
<div><wx:EditBox id="ebTotalCost" runat="server" LabelText="Unit cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="ReturnFromIssueTransaction.UnitCost" /></div>
<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="ReturnFromIssueTransaction.Reason" /></div>
<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Returned from" LabelOffset="150" ReadOnly="true" Bind="ReturnFromIssueTransaction.TransactionLocation" /></div>
<div><wx:EditBox id="ebRecEmployee" runat="server" LabelText="Received by" LabelOffset="150" ReadOnly="true" Bind="ReturnFromIssueTransaction.ReceivedBy" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="ReturnFromIssueTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" ReadOnly="true" Bind="ReturnFromIssueTransaction.TransactionBy.EmployeeID" /></div>
<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
<div><wx:Label id="Label1" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
