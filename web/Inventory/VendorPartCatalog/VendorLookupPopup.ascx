<%@ Control Language="C#" AutoEventWireup="false" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:EditBox id="SearchEdit_ebVendorPartNumber" runat="server" LabelText="Vendor Part No." LabelOffset="110" Bind="VendorCatalog.VendorPartNumber" />
	<wx:EditBox id="SearchEdit_ebPartNumber" runat="server" LabelText="Part Number" LabelOffset="110" Bind="VendorCatalog.Part.PartNumber" />
	<wx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" />
	<wx:Grid id="gdSearch" runat="server" Rule="SelectRow" Columns="VendorCatalog.VendorCatalogKey, VendorCatalog.Vendor.Code, VendorCatalog.VendorPartNumber, VendorCatalog.Part.PartNumber, VendorCatalog.PurchaseUnitOfMeasure.Code, VendorCatalog.QuantityPerUnitOfPurchase" />
</wx:SearchGridLayout>
