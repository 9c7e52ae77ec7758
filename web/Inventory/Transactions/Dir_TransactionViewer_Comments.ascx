<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Dir_TransactionViewer_Comments" %>
<wx:HTMLComments id="HTMLComments" runat="server" Rows="6" Columns="70" Bind="IssueTransaction.Comments" />
