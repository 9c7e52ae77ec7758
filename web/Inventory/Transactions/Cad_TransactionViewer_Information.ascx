<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Inventory.Transactions.Cad_TransactionViewer_Information" %>
<div><wx:DropDownBox id="DDBAdjustmentType" runat="server" Enabled="false" Bind="AverageCostAdjustmentTransaction.AdjustmentType">
	<asp:ListItem Text="Set the average cost to the unit cost" Value="NEW" />
	<asp:ListItem Text="Change the average cost by the unit cost" Value="CHG" />
</wx:DropDownBox></div>
<div><wx:EditBox id="ebUnitCost" runat="server" LabelText="Unit cost" LabelOffset="150" ReadOnly="true" DecimalPlaces="2" Bind="AverageCostAdjustmentTransaction.UnitCost" /></div>
<div><wx:EditBox id="ebReason" runat="server" LabelText="Reason" LabelOffset="150" Bind="AverageCostAdjustmentTransaction.Reason" /></div>
<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" ReadOnly="true" FormatType="Date" Bind="AverageCostAdjustmentTransaction.TransactionDateTime" /></div>
<div><wx:EditBox id="ebEmployee" runat="server" LabelText="Employee" LabelOffset="150" ReadOnly="true" Bind="AverageCostAdjustmentTransaction.TransactionBy.EmployeeID" /></div>
<div><wx:Label id="lblSourceBudgetNum" runat="server" Text="From budget" /> <wx:UserControlContainer id="uccSourceBudgetNum" runat="server" /></div>
<div><wx:Label id="lblDestBudgetNum" runat="server" Text="To budget" /> <wx:UserControlContainer id="uccDestBudgetNum" runat="server" /></div>
