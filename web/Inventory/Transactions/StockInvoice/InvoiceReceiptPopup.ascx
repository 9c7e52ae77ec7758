<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebPartNumber" runat="server" LabelText="Part number" LabelOffset="110" Bind="ReceiptTransaction.Part.PartNumber" />
	<wx:EditBox id="SearchEdit_ebPackSlipNumber" runat="server" LabelText="Packing slip" LabelOffset="110" Bind="ReceiptTransaction.PackSlipNumber" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="OnSelect" Columns="ReceiptTransaction.TransactionNumber, ReceiptTransaction.Part.PartNumber, ReceiptTransaction.Quantity, ReceiptTransaction.PackSlipNumber, ReceiptTransaction.TransactionDateTime" />
	<wx:Button id="btnSelect" runat="server" Text="Select" Rule="OnSelect" />
</wx:SearchGridLayout>
