/*
 * Maps requisitions, requisition lines, purchase orders, their lines and deliveries, and the links
 * between requisition lines and deliveries onto database tables through Table and Column
 * attributes. Each persisted property reads through Get or Nav and writes through Set, so its
 * value lives in the Component base rather than in a field of the class. Columns flagged ID = true
 * name a parent and a sequence number that identify a row alongside its key column. The collection
 * classes each carry an int filter property; a purchase order line fills one for its deliveries
 * and loads it on every read.
 */
using System;
using Welririx.Core.Business;
using Welririx.CRM;
using Welririx.Resources;
using Welririx.WorkManagement;

namespace Welririx.Inventory.MaterialsManagement
{
	/// <summary>
	/// Table names REQ with REQKEY as its key column, the same column RequisitionKey maps below.
	/// </summary>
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
		/// <summary>
		/// The requisition and LINENO together are flagged as the line's identity alongside
		/// REQLNKEY.
		/// </summary>
		[Column("REQKEY", ID = true)] public IRequisition Requisition { get { return Nav<IRequisition>(); } set { Set(value); } }
		[Column("LINENO", ID = true)] public int LineItem { get { return Get<int>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		/// <summary>
		/// Quantity is the amount asked for; the Materials Manager drops a line from its list once
		/// QuantityIssued reaches it, e.g. Quantity 5 with 5 issued.
		/// </summary>
		[Column("QTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYISS")] public double QuantityIssued { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYRECVD")] public double QuantityReceived { get { return Get<double>(); } set { Set(value); } }
		[Column("REQTYPE")] public RequisitionRequestType RequestType { get { return Get<RequisitionRequestType>(); } set { Set(value); } }
		[Column("ITEMTYPE")] public RequisitionItemType ItemType { get { return Get<RequisitionItemType>(); } set { Set(value); } }
		[Column("STATUS")] public string Status { get { return Get<string>(); } set { Set(value); } }
		[Column("VNDKEY")] public IVendor SuggestedVendor { get { return Nav<IVendor>(); } set { Set(value); } }
		[Column("COMMENTS")] public string Comments { get { return Get<string>(); } set { Set(value); } }
		[Column("DTNEEDED")] public DateTime NeedDate { get { return Get<DateTime>(); } set { Set(value); } }

		RequisitionStatus ILineItemSingle.Status
		{
			// Casts the first character's code to the enum, so "A" yields Approved and "O"
			// OpenforIssuing; characters after the first are ignored, and an empty string yields
			// 0, which no member has.
			get { return (RequisitionStatus)(Status.Length > 0 ? Status[0] : 0); }
		}
	}

	[Table("PO", "POKEY")]
	public class PurchaseOrder : Component, IPurchaseOrder
	{
		[Column("POKEY")] public int PurchaseOrderKey { get { return Get<int>(); } set { Set(value); } }
		[Column("VNDKEY")] public IVendor Vendor { get { return Nav<IVendor>(); } set { Set(value); } }
	}

	/// <summary>A purchase order line, by purchase order and line number: what is bought (LineItemType Part: a catalog part), in which unit, at what cost.</summary>
	[Table("POLN", "POLNKEY")]
	public class PurchaseOrderLineItem : Component, IPurchaseOrderLineItem
	{
		[Column("POLNKEY")] public int PurchaseOrderLineItemKey { get { return Get<int>(); } set { Set(value); } }
		/// <summary>
		/// The purchase order and POLINENO together are flagged as the line's identity alongside
		/// POLNKEY, as on requisition lines.
		/// </summary>
		[Column("POKEY", ID = true)] public IPurchaseOrder PurchaseOrder { get { return Nav<IPurchaseOrder>(); } set { Set(value); } }
		[Column("POLINENO", ID = true)] public int POLineNumber { get { return Get<int>(); } set { Set(value); } }
		[Column("ITEMTYPE")] public PurchaseOrderItemType LineItemType { get { return Get<PurchaseOrderItemType>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog PartCatalog { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("VNDCATKEY")] public IVendorCatalog VendorPartCatalog { get { return Nav<IVendorCatalog>(); } set { Set(value); } }
		[Column("MFRKEY")] public IManufacturer Manufacturer { get { return Nav<IManufacturer>(); } set { Set(value); } }
		[Column("MFRCATKEY")] public IManufacturerCatalog ManufacturerPartCatalog { get { return Nav<IManufacturerCatalog>(); } set { Set(value); } }
		[Column("QTYORD")] public double QuantityOrdered { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYPERUOP")] public double QuantityPerUOP { get { return Get<double>(); } set { Set(value); } }
		[Column("UOPKEY")] public IUnitOfMeasure UnitOfPurchase { get { return Nav<IUnitOfMeasure>(); } set { Set(value); } }
		[Column("UNITCST")] public decimal UnitCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("LINECST")] public decimal POLineCost { get { return Get<decimal>(); } set { Set(value); } }

		public IPurchaseOrderDeliveryCollection PurchaseOrderDeliveries
		{
			get
			{
				// Each read builds a new collection, sets its PurchaseOrderLineItem to this line's
				// key and loads it, so every access queries again; keep the result when it is
				// needed more than once.
				PurchaseOrderDeliveryCollection deliveries = new PurchaseOrderDeliveryCollection { PurchaseOrderLineItem = PurchaseOrderLineItemKey };
				deliveries.Load();
				return deliveries;
			}
		}
	}

	public class PurchaseOrderLineItemCollection : ComponentCollection<PurchaseOrderLineItem>, IPurchaseOrderLineItemCollection
	{
		/// <summary>
		/// An int key of the purchase order rather than the purchase order object, like the filter
		/// property of the delivery collection.
		/// </summary>
		public int PurchaseOrder { get; set; }
	}

	/// <summary>A scheduled delivery of a purchase order line: Quantity due and QuantityReceived so far, in units of purchase; DeliveryStatus A/S open, L/O closed.</summary>
	[Table("PODLV", "PODLVKEY")]
	public class PurchaseOrderDelivery : Component, IPurchaseOrderDelivery
	{
		[Column("PODLVKEY")] public int PurchaseOrderDeliveryKey { get { return Get<int>(); } set { Set(value); } }
		[Column("POKEY", ID = true)] public IPurchaseOrder PurchaseOrder { get { return Nav<IPurchaseOrder>(); } set { Set(value); } }
		[Column("POLNKEY", ID = true)] public IPurchaseOrderLineItem PurchaseOrderLineItem { get { return Nav<IPurchaseOrderLineItem>(); } set { Set(value); } }
		/// <summary>
		/// The purchase order, its line and DLVNO together are flagged as the delivery's identity
		/// alongside PODLVKEY; receipts add their Quantity to QTYRECVD by PODLVKEY.
		/// </summary>
		[Column("DLVNO", ID = true)] public int DeliveryNumber { get { return Get<int>(); } set { Set(value); } }
		[Column("QTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYRECVD")] public double QuantityReceived { get { return Get<double>(); } set { Set(value); } }
		[Column("DLVSTATUS")] public string DeliveryStatus { get { return Get<string>(); } set { Set(value); } }
	}

	public class PurchaseOrderDeliveryCollection : ComponentCollection<PurchaseOrderDelivery>, IPurchaseOrderDeliveryCollection
	{
		public int PurchaseOrderLineItem { get; set; }
	}

	/// <summary>A purchase order delivery raised for a requisition line (the line's replenishment).</summary>
	[Table("POREQ", "POREQKEY")]
	public class PurchaseOrderRequest : Component, IPurchaseOrderRequest
	{
		[Column("POREQKEY")] public int PurchaseOrderRequestKey { get { return Get<int>(); } set { Set(value); } }
		/// <summary>
		/// Links one requisition line to one purchase order delivery; the collection below gathers
		/// these links by the line's key.
		/// </summary>
		[Column("REQLNKEY")] public ILineItemSingle RequisitionLine { get { return Nav<ILineItemSingle>(); } set { Set(value); } }
		[Column("PODLVKEY")] public IPurchaseOrderDelivery PurchaseOrderDelivery { get { return Nav<IPurchaseOrderDelivery>(); } set { Set(value); } }
	}

	public class PurchaseOrderRequestCollection : ComponentCollection<PurchaseOrderRequest>, IPurchaseOrderRequestCollection
	{
		public int RequisitionLine { get; set; }

		/// <summary>
		/// The interface declares a new indexer typed IPurchaseOrderRequest; this explicit one
		/// casts the base collection's element to satisfy it.
		/// </summary>
		IPurchaseOrderRequest IPurchaseOrderRequestCollection.this[int index]
		{
			get { return (IPurchaseOrderRequest)this[index]; }
		}
	}
}
