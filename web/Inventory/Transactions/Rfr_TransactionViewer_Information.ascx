<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Rfr_TransactionViewer_Information" %>
<div><wx:Label id="lblResTransNumber" runat="server" Text="Reservation" InfoViewer="OnReserveTransactionInfoViewer" Bind="ReturnFromReserveTransaction.FromTransactionNumber.TransactionNumber" />
	<wx:EditBox id="ebResTransNumber" runat="server" ReadOnly="true" Bind="ReturnFromReserveTransaction.FromTransactionNumber.TransactionNumber" /></div>
<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReturnFromReserveTransaction.Quantity" /></div>
<div><wx:EditBox id="ebLocation" runat="server" LabelText="Location" LabelOffset="150" ReadOnly="true" Bind="ReturnFromReserveTransaction.TransactionLocation" /></div>
<div><wx:EditBox id="ebReserveEmployee" runat="server" LabelText="Reserved by" LabelOffset="150" ReadOnly="true" Bind="ReturnFromReserveTransaction.ReservedBy" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="ReturnFromReserveTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" ReadOnly="true" Bind="ReturnFromReserveTransaction.TransactionBy.EmployeeID" /></div>
