<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.InfoViewer_Comments" %>
<wx:EditBox id="ebComments" runat="server" LabelText="Comments" LabelOffset="150" TextMode="MultiLine" ReadOnly="true" Bind="InvoiceCost.Comments" />
