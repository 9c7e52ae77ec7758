<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Adj_TransactionViewer_Comments" %>
<wx:HTMLComments id="HTMLComments" runat="server" Rows="6" Columns="70" Bind="AdjustmentTransaction.Comments" />
