<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:HTMLComments id="HTMLComments" runat="server" Rows="6" Columns="70" Bind="DisassembleTransaction.Comments" />
