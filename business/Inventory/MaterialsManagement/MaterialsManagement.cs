using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.CRM;
using Welririx.Resources;
using Welririx.WorkManagement;

namespace Welririx.Inventory.MaterialsManagement
{
	/// <summary>One line of a requisition.</summary>
	public interface ILineItemSingle : IComponent
	{
		int LineItemSingleKey { get; set; }
		IRequisition Requisition { get; }
		int LineItem { get; set; }
		IPartCatalog Part { get; }
		double Quantity { get; }
		double QuantityIssued { get; }
		double QuantityReceived { get; }
		RequisitionRequestType RequestType { get; }
		RequisitionItemType ItemType { get; }
		RequisitionStatus Status { get; }
		IVendor SuggestedVendor { get; }
		string Comments { get; }
		Result Load();
	}

	/// <summary>A requisition: a request for parts on behalf of a work order, group project, service request or stock area.</summary>
	public interface IRequisition : IComponent
	{
		int RequisitionKey { get; set; }
		IWorkOrder WorkOrder { get; }
		IGroupProject GroupProject { get; }
		IServiceRequest ServiceRequest { get; }
		IStockArea RequestingStockArea { get; }
		string DeliveryInformation { get; }
		Result Load();
	}

	/// <summary>A purchase order.</summary>
	public interface IPurchaseOrder : IComponent
	{
		int PurchaseOrderKey { get; set; }
		IVendor Vendor { get; }
		Result Load();
	}

	/// <summary>One line of a purchase order.</summary>
	public interface IPurchaseOrderLineItem : IComponent
	{
		int PurchaseOrderLineItemKey { get; set; }
		IPurchaseOrder PurchaseOrder { get; }
		int POLineNumber { get; set; }
		PurchaseOrderItemType LineItemType { get; }
		IPartCatalog PartCatalog { get; }
		IVendorCatalog VendorPartCatalog { get; }
		IManufacturer Manufacturer { get; }
		IManufacturerCatalog ManufacturerPartCatalog { get; }
		double QuantityOrdered { get; }
		double QuantityPerUOP { get; }
		IUnitOfMeasure UnitOfPurchase { get; }
		decimal UnitCost { get; }
		decimal POLineCost { get; }
		IPurchaseOrderDeliveryCollection PurchaseOrderDeliveries { get; }
		Result Load();
	}

	/// <summary>The lines of one purchase order.</summary>
	public interface IPurchaseOrderLineItemCollection : IComponentCollection, IEnumerable
	{
		int PurchaseOrder { get; set; }
		Result Load();
	}

	/// <summary>A scheduled delivery of a purchase order line.</summary>
	public interface IPurchaseOrderDelivery : IComponent
	{
		int PurchaseOrderDeliveryKey { get; set; }
		IPurchaseOrder PurchaseOrder { get; }
		IPurchaseOrderLineItem PurchaseOrderLineItem { get; }
		int DeliveryNumber { get; set; }
		double Quantity { get; }
		double QuantityReceived { get; }
		Result Load();
	}

	/// <summary>Purchase order deliveries matching a where-list.</summary>
	public interface IPurchaseOrderDeliveryCollection : IComponentCollection, IEnumerable
	{
		Result Load(DBOperativeCollection wheres);
	}

	/// <summary>The purchase order delivery raised for a requisition line.</summary>
	public interface IPurchaseOrderRequest : IComponent
	{
		IPurchaseOrderDelivery PurchaseOrderDelivery { get; }
	}

	/// <summary>The purchase order requests of one requisition line.</summary>
	public interface IPurchaseOrderRequestCollection : IComponentCollection, IEnumerable
	{
		int RequisitionLine { get; set; }
		/// <summary>
		/// This hides the collection's IComponent indexer with one typed to the request.
		/// </summary>
		new IPurchaseOrderRequest this[int index] { get; }
		Result Load();
		Result Clear();
	}

	/// <summary>State of a requisition line; the values are the codes stored in LineItemSingle.Status.</summary>
	public enum RequisitionStatus
	{
		/// <summary>
		/// Each value is the character code of the one-letter status; the Materials Manager treats
		/// A, O, F and T as the lines still to fill.
		/// </summary>
		PendingApproval = 'P',
		Approved = 'A',
		Filling = 'F',
		Backordered = 'B',
		OnHold = 'H',
		OpenforIssuing = 'O',
		PartiallyIssued = 'T',
		Issued = 'I',
		PartiallyReceipted = 'E',
		Receipted = 'R',
		Refused = 'X',
		Cancelled = 'C',
		Completed = 'M',
		Closed = 'S',
	}

	/// <summary>What a requisition line asks for.</summary>
	public enum RequisitionRequestType
	{
		InventoryIssueRequest = 1,
		/// <summary>
		/// Inventory is another name for 1, so converting 1 to text may yield either name.
		/// </summary>
		Inventory = InventoryIssueRequest,
		Transfer = 2,
		DirectShipment = 3,
	}

	/// <summary>How a requisition line is filled; any other value is filled from stock.</summary>
	public enum RequisitionItemType
	{
		Purchase = 1,
	}

	/// <summary>Kind of a purchase order line; any other value is not a catalog part.</summary>
	public enum PurchaseOrderItemType
	{
		Part = 1,
	}
}
