using Welririx.Core.Business;
using Welririx.CRM;
using Welririx.Resources;
using Welririx.WorkManagement;

namespace Welririx.Inventory.MaterialsManagement
{
	[Table("REQ", "REQKEY")]
	public class Requisition : Component, IRequisition
	{
		[Column("REQKEY")] public int RequisitionKey { get { return Get<int>(); } set { Set(value); } }
		[Column("WONO")] public IWorkOrder WorkOrder { get { return Nav<IWorkOrder>(); } set { Set(value); } }
		[Column("GPKEY")] public IGroupProject GroupProject { get { return Nav<IGroupProject>(); } set { Set(value); } }
		[Column("SRNO")] public IServiceRequest ServiceRequest { get { return Nav<IServiceRequest>(); } set { Set(value); } }
		[Column("STKAREAKEY")] public IStockArea RequestingStockArea { get { return Nav<IStockArea>(); } set { Set(value); } }
		[Column("DLVINFO")] public string DeliveryInformation { get { return Get<string>(); } set { Set(value); } }
	}

	/// <summary>A requisition line, by requisition and line number; Status holds the RequisitionStatus code ("P", "A" ...).</summary>
	[Table("REQLN", "REQLNKEY")]
	public class LineItemSingle : Component, ILineItemSingle
	{
		[Column("REQLNKEY")] public int LineItemSingleKey { get { return Get<int>(); } set { Set(value); } }
		[Column("REQKEY", ID = true)] public IRequisition Requisition { get { return Nav<IRequisition>(); } set { Set(value); } }
		[Column("LINENO", ID = true)] public int LineItem { get { return Get<int>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("QTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYISS")] public double QuantityIssued { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYRECVD")] public double QuantityReceived { get { return Get<double>(); } set { Set(value); } }
		[Column("REQTYPE")] public RequisitionRequestType RequestType { get { return Get<RequisitionRequestType>(); } set { Set(value); } }
		[Column("ITEMTYPE")] public RequisitionItemType ItemType { get { return Get<RequisitionItemType>(); } set { Set(value); } }
		[Column("STATUS")] public string Status { get { return Get<string>(); } set { Set(value); } }
		[Column("VNDKEY")] public IVendor SuggestedVendor { get { return Nav<IVendor>(); } set { Set(value); } }
		[Column("COMMENTS")] public string Comments { get { return Get<string>(); } set { Set(value); } }

		RequisitionStatus ILineItemSingle.Status
		{
			get { return (RequisitionStatus)(Status.Length > 0 ? Status[0] : 0); }
		}
	}
}
