<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:GroupBox id="GroupBox1" runat="server" Title="Disassembly">
	<div><wx:EditBox id="ebTransactionNo" runat="server" LabelText="Transaction" LabelOffset="150" ReadOnly="true" Bind="DisassembleTransaction.TransactionNumber" /></div>
	<div><wx:Label id="lblPartNumber" runat="server" Text="Part number" InfoViewer="OnPartInfoViewer" Bind="DisassembleTransaction.StockInformation.Part.PartKey" />
	<wx:EditBox id="ebPartNumber" runat="server" ReadOnly="true" Bind="DisassembleTransaction.StockInformation.Part.PartNumber" /></div>
	<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" Bind="DisassembleTransaction.StockInformation.Part.Description" /></div>
	<div><wx:Label id="lblStockArea" runat="server" Text="Stock area" InfoViewer="OnStockAreaInfoViewer" Bind="DisassembleTransaction.StockArea.StockAreaKey" />
	<wx:EditBox id="ebStockArea" runat="server" ReadOnly="true" Bind="DisassembleTransaction.StockArea.StockArea" /></div>
	<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" ReadOnly="true" Bind="DisassembleTransaction.StockInformation.StockLocation.LocationName" /></div>
</wx:GroupBox>
<wx:TabPane id="tpTRInfoViewer" runat="server"><wx:TabPage id="tpPartsDisassembled" runat="server" Title="Parts disassembled" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_PartsDisassembled" /><wx:TabPage id="tpComments" runat="server" Title="Comments" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Comments" /><wx:TabPage id="tpSerialized" runat="server" Title="Serialized" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Serialized" /><wx:TabPage id="tpLotTracked" runat="server" Title="Lot tracked" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_LotTracked" /></wx:TabPane>
