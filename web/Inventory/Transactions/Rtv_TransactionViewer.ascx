<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:GroupBox id="GroupBox1" runat="server" Title="Return to vendor">
	<div><wx:EditBox id="ebTransactionNo" runat="server" LabelText="Transaction" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.TransactionNumber" /></div>
	<div><wx:Label id="lblPartNumber" runat="server" Text="Part number" InfoViewer="OnPartInfoViewer" Bind="ReturnToVendorTransaction.StockInformation.Part.PartKey" />
	<wx:EditBox id="ebPartNumber" runat="server" ReadOnly="true" Bind="ReturnToVendorTransaction.StockInformation.Part.PartNumber" /></div>
	<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.StockInformation.Part.Description" /></div>
	<div><wx:Label id="lblStockArea" runat="server" Text="Stock area" InfoViewer="OnStockAreaInfoViewer" Bind="ReturnToVendorTransaction.StockArea.StockAreaKey" />
	<wx:EditBox id="ebStockArea" runat="server" ReadOnly="true" Bind="ReturnToVendorTransaction.StockArea.StockArea" /></div>
	<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.StockInformation.StockLocation.LocationName" /></div>
</wx:GroupBox>
<wx:TabPane id="tpTRInfoViewer" runat="server"><wx:TabPage id="tpInformation" runat="server" Title="Information" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Information" /><wx:TabPage id="tpSerialized" runat="server" Title="Serialized" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Serialized" /><wx:TabPage id="tpLotTracked" runat="server" Title="Lot tracked" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_LotTracked" /></wx:TabPane>
