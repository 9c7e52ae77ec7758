<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Reserve</title></head>
<body>
<form id="form1" runat="server">
	<wx:NavigationBar id="NavigationBar1" runat="server" />
	<wx:GroupBox id="gbAdditionalInfo" runat="server" Title="Reserve">
		<div><wx:EditBox id="ebStockArea" runat="server" LabelText="Stock area" LabelOffset="150" ReadOnly="true" Bind="PartReserveTransaction.StockArea.StockArea" /></div>
		<div><wx:EditBox id="ebDate" runat="server" LabelText="Date" LabelOffset="150" FormatType="Date" Bind="PartReserveTransaction.TransactionDateTime" /></div>
		<div><wx:EditBox id="ebReserveEmployee" runat="server" LabelText="Reserved by" LabelOffset="150" Bind="PartReserveTransaction.ReservedBy" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="GroupBox1" runat="server" Title="Reserve for (one of)">
		<div><wx:EditBox id="ebWorkOrderNumber" runat="server" LabelText="Work order" LabelOffset="150" HasPopupButton="true" Rule="OnPopupWorkOrder" Bind="PartReserveTransaction.WorkOrder.WorkOrderNumber" /></div>
		<div><wx:EditBox id="ebGroupProjectNumber" runat="server" LabelText="Group project" LabelOffset="150" HasPopupButton="true" Rule="OnPopupGroupProject" Bind="PartReserveTransaction.GroupProject.GroupProjectKey" /></div>
		<div><wx:EditBox id="ebServiceNumber" runat="server" LabelText="Service request" LabelOffset="150" HasPopupButton="true" Rule="OnPopupServiceRequest" Bind="PartReserveTransaction.ServiceRequestNumber.ServiceRequestNumber" /></div>
	</wx:GroupBox>
	<wx:GroupBox id="gbComments" runat="server" Title="Comments">
		<wx:HTMLComments id="HTMLComments" runat="server" Rows="3" Columns="60" Bind="PartReserveTransaction.Comments" />
	</wx:GroupBox>
	<wx:Grid id="gReserve" runat="server" Title="Items to reserve" CanEdit="true" EditColumns="gcReservedQty,gcPriority" RowEditRule="OnRowEdit" />
	<p>
		<wx:Button id="btnSave" runat="server" Text="Save" Rule="MaterialsManagerSaveReserve" />
		<wx:Button id="btnClose" runat="server" Text="Close" Rule="DefaultCloseRule" />
	</p>
</form>
</body>
</html>
