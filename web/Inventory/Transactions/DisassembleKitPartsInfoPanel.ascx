<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.DisassembleKitPartsInfoPanel" %>
<wx:GroupArea id="GroupArea1" runat="server">
	<wx:Label id="Label1" runat="server" Text="Choose the locations the kit part is returned to." />
	<div><wx:EditBox id="ebPartNumber" runat="server" LabelText="Kit part" LabelOffset="150" ReadOnly="true" /></div>
	<div><wx:EditBox id="ebKitQty" runat="server" LabelText="Quantity in the kits" LabelOffset="150" ReadOnly="true" FormatType="Quantity" /></div>
	<div><wx:EditBox id="ebQtySpecified" runat="server" LabelText="Quantity specified" LabelOffset="150" ReadOnly="true" FormatType="Quantity" /></div>
</wx:GroupArea>
<wx:GroupArea id="GroupArea2" runat="server">
	<wx:Grid id="gdStockInformation" runat="server" CanEdit="true" CanDelete="true" AddRule="OnAddDisStockInfo" UpdateRule="OnUpdateDisStockInfo" DeleteRule="OnDeleteDisStockInfo" PopupColumn="StockLocation" PopupRule="LocationPopup" />
</wx:GroupArea>
