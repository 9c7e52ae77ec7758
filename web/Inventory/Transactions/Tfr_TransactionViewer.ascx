<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Tfr_TransactionViewer" %>
<wx:GroupBox id="GroupBox1" runat="server" Title="Transfer">
	<div><wx:EditBox id="ebTransactionNo" runat="server" LabelText="Transaction" LabelOffset="150" ReadOnly="true" Bind="TransferTransaction.TransactionNumber" /></div>
	<div><wx:Label id="lblPartNumber" runat="server" Text="Part number" InfoViewer="OnPartInfoViewer" Bind="TransferTransaction.StockInformation.Part.PartKey" />
	<wx:EditBox id="ebPartNumber" runat="server" ReadOnly="true" Bind="TransferTransaction.StockInformation.Part.PartNumber" /></div>
	<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" Bind="TransferTransaction.StockInformation.Part.Description" /></div>
	<div><wx:Label id="lblSourceStockArea" runat="server" Text="From stock area" InfoViewer="OnStockAreaInfoViewer" Bind="TransferTransaction.StockArea.StockAreaKey" />
	<wx:EditBox id="ebSourceStockArea" runat="server" ReadOnly="true" Bind="TransferTransaction.StockArea.StockArea" /></div>
	<div><wx:EditBox id="ebSourceLocationName" runat="server" LabelText="From location" LabelOffset="150" ReadOnly="true" Bind="TransferTransaction.StockInformation.StockLocation.LocationName" /></div>
	<div><wx:Label id="lblDestStockArea" runat="server" Text="To stock area" InfoViewer="OnDestinationAreaInfoViewer" Bind="TransferTransaction.DestinationArea.StockAreaKey" />
	<wx:EditBox id="ebDestStockArea" runat="server" ReadOnly="true" Bind="TransferTransaction.DestinationArea.StockArea" /></div>
	<div><wx:EditBox id="ebDestLocationName" runat="server" LabelText="To location" LabelOffset="150" ReadOnly="true" Bind="TransferTransaction.DestinationStockedPart.StockLocation.LocationName" /></div>
</wx:GroupBox>
<wx:TabPane id="tpTRInfoViewer" runat="server"><wx:TabPage id="tpInformation" runat="server" Title="Information" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Information" /><wx:TabPage id="tpComments" runat="server" Title="Comments" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Comments" /><wx:TabPage id="tpSerialized" runat="server" Title="Serialized" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Serialized" /><wx:TabPage id="tpLotTracked" runat="server" Title="Lot tracked" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_LotTracked" /></wx:TabPane>
