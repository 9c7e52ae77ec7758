<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Rfd_TransactionViewer_Information" %>
<div><wx:EditBox id="ebDirTransNumber" runat="server" LabelText="Direct shipment" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.DirectShipmentTransactionNumber.TransactionNumber" /></div>
<div><wx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" LabelOffset="150" ReadOnly="true" FormatType="Quantity" Bind="ReturnToVendorTransaction.Quantity" /></div>
<div><wx:EditBox id="ebTotalCost" runat="server" LabelText="Unit cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="ReturnToVendorTransaction.UnitCost" /></div>
<div><wx:EditBox id="ebRMANumber" runat="server" LabelText="RMA number" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.RMANumber" /></div>
<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="ReturnToVendorTransaction.Reason" /></div>
<div><wx:CheckBox id="cbReopenPO" runat="server" Text="Purchase order reopened" Enabled="false" /></div>
<div><wx:EditBox id="ebTransactionLocation" runat="server" LabelText="Location" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.TransactionLocation" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="ReturnToVendorTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" ReadOnly="true" Bind="ReturnToVendorTransaction.TransactionBy.EmployeeID" /></div>
<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<wx:EditBox id="ebSourceBudgetNo" runat="server" ReadOnly="true" Bind="ReturnToVendorTransaction.SourceBudgetKey.Code" /></div>
<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<wx:EditBox id="ebDestBudgetNo" runat="server" ReadOnly="true" Bind="ReturnToVendorTransaction.DestinationBudgetKey.Code" /></div>
