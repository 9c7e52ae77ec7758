<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.AssembleKitPartsInfoPanel" %>
<wx:GroupArea id="GroupArea1" runat="server">
	<wx:Label id="Label1" runat="server" Text="Choose the locations the kit part is taken from." />
	<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Kit part" LabelOffset="150" ReadOnly="true" /></div>
	<div><wx:EditBox id="ebQtyNeeded" runat="server" LabelText="Quantity needed" LabelOffset="150" ReadOnly="true" FormatType="Quantity" /></div>
	<div><wx:EditBox id="ebQtySpecified" runat="server" LabelText="Quantity specified" LabelOffset="150" ReadOnly="true" FormatType="Quantity" /></div>
</wx:GroupArea>
<wx:GroupArea id="GroupArea2" runat="server">
	<wx:Grid id="gdStockInformation" runat="server" CanEdit="true" CanDelete="true" AddRule="OnAddStockInfo" UpdateRule="OnUpdateStockInfo" DeleteRule="OnDeleteStockInfo" PopupColumn="StockLocation" PopupRule="LocationPopup" />
</wx:GroupArea>
