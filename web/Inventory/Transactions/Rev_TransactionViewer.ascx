<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:GroupBox id="GroupBox1" runat="server" Title="Reversal">
	<div><wx:EditBox id="ebTransactionNo" runat="server" LabelText="Transaction" LabelOffset="150" ReadOnly="true" Bind="ReverseTransaction.TransactionNumber" /></div>
	<div><wx:Label id="lblPartNumber" runat="server" Text="Part number" InfoViewer="OnPartInfoViewer" Bind="ReverseTransaction.StockInformation.Part.PartKey" />
	<wx:EditBox id="ebPartNumber" runat="server" ReadOnly="true" Bind="ReverseTransaction.StockInformation.Part.PartNumber" /></div>
	<div><wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="150" ReadOnly="true" Bind="ReverseTransaction.StockInformation.Part.Description" /></div>
	<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="ReverseTransaction.StockInformation.StockArea.StockArea" /></div>
	<div><wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="150" ReadOnly="true" Bind="ReverseTransaction.StockInformation.StockLocation.LocationName" /></div>
	<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReverseTransaction.Quantity" /></div>
	<div><wx:Label id="lblRevTransNumber" runat="server" Text="Reversed transaction" InfoViewer="OnReverseTransactionInfoViewer" Bind="ReverseTransaction.ReverseTransactionNumber.TransactionNumber" />
	<wx:EditBox id="ebRevTransNumber" runat="server" ReadOnly="true" Bind="ReverseTransaction.ReverseTransactionNumber.TransactionNumber" /></div>
	<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" ReadOnly="true" Bind="ReverseTransaction.Reason" /></div>
</wx:GroupBox>
<wx:TabPane id="tpTRInfoViewer" runat="server"><wx:TabPage id="tpSerialized" runat="server" Title="Serialized" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_Serialized" /><wx:TabPage id="tpLotTracked" runat="server" Title="Lot tracked" Moniker="Welririx.Inventory.Transactions.TransactionInfoViewerApplet" Method="SwapTab_LotTracked" /></wx:TabPane>
