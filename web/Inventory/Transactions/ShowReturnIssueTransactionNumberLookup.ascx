<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.ShowReturnIssueTransactionNumberLookup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="ebStockArea" runat="server" LabelText="Stock Area" LabelOffset="110" HasPopupButton="true" Rule="OpenStockAreaPopup" Bind="IssueTransaction.StockInformation.StockArea.StockArea" />
	<wx:EditBox id="ebLocationName" runat="server" LabelText="Location" LabelOffset="110" Bind="IssueTransaction.StockInformation.StockLocation.LocationName" />
	<wx:EditBox id="ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" HasPopupButton="true" Rule="OpenPartPopup" Bind="IssueTransaction.Part.PartNumber" />
	<wx:EditBox id="ebPartDescription" runat="server" LabelText="Description" LabelOffset="110" Bind="IssueTransaction.Part.Description" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="IssueTransaction.TransactionNumber, IssueTransaction.TransactionDateTime, IssueTransaction.StockInformation.StockArea.StockArea, IssueTransaction.StockInformation.StockLocation.LocationName, IssueTransaction.Part.PartNumber, IssueTransaction.Part.Description, IssueTransaction.ActualIssueQuantity" />
</wx:SearchGridLayout>
