<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Ass_TransactionViewer" %>
<wx:GroupBox id="GroupBox1" runat="server" Title="Assembly">
	<div><wx:EditBox id="ebTransactionNo" runat="server" LabelText="Transaction" LabelOffset="150" ReadOnly="true" Bind="AssembleTransaction.TransactionNumber" /></div>
	<div><wx:Label id="lblPartNumber" runat="server" Text="Part number" InfoViewer="OnPartInfoViewer" Bind="AssembleTransaction.StockInformation.Part.PartKey" />
	<wx:EditBox id="ebPartNumber" runat="server" ReadOnly="true" Bind="AssembleTransaction.StockInformation.Part.PartNumber" /></div>
	<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" Bind="AssembleTransaction.StockInformation.Part.Description" /></div>
	<div><wx:Label id="lblStockArea" runat="server" Text="Stock area" InfoViewer="OnStockAreaInfoViewer" Bind="AssembleTransaction.StockArea.StockAreaKey" />
	<wx:EditBox id="ebStockArea" runat="server" ReadOnly="true" Bind="AssembleTransaction.StockArea.StockArea" /></div>
	<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" ReadOnly="true" Bind="AssembleTransaction.StockInformation.StockLocation.LocationName" /></div>
</wx:GroupBox>
<wx:TabPane id="tpTRInfoViewer" runat="server"><wx:TabPage id="tpPartsUsed" runat="server" Title="Parts used" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_PartsUsed" /><wx:TabPage id="tpComments" runat="server" Title="Comments" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Comments" /><wx:TabPage id="tpSerialized" runat="server" Title="Serialized" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Serialized" /><wx:TabPage id="tpLotTracked" runat="server" Title="Lot tracked" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_LotTracked" /></wx:TabPane>
