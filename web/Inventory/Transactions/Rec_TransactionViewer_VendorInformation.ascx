<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Rec_TransactionViewer_VendorInformation" %>
<div><wx:EditBox id="ebVendor" runat="server" LabelText="Vendor" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.Vendor.Code" /></div>
<div><wx:EditBox id="ebVendorPartNumber" runat="server" LabelText="Vendor part number" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.VendorCatalog.VendorPartNumber" /></div>
<div><wx:EditBox id="ebManufacturer" runat="server" LabelText="Manufacturer" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.Manufacturer.Code" /></div>
<div><wx:EditBox id="ebManufPartNumber" runat="server" LabelText="Manufacturer part number" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.ManufacturerCatalog.ManufacturerPartNumber" /></div>
<div><wx:EditBox id="ebPurchaseOrder" runat="server" LabelText="Purchase order" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.PurchaseOrder.PurchaseOrderKey" /></div>
<div><wx:EditBox id="ebPOLineItem" runat="server" LabelText="Line item" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.PurchaseOrderItem.POLineNumber" /></div>
<div><wx:EditBox id="ebCarrier" runat="server" LabelText="Carrier" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.Carrier" /></div>
<div><wx:EditBox id="ebContainer" runat="server" LabelText="Container" LabelOffset="150" ReadOnly="true" Bind="ReceiptTransaction.Container" /></div>
