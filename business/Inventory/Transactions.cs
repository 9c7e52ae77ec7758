/*
 * Declares the contracts for each inventory transaction type. ITransactionCore carries the
 * quantity and stock bucket that all types share, and each derived interface adds the links and
 * Add method of its own type. ITransactionListing gives a read-only view of any transaction row.
 * The Add methods report through Result, and several also pass quantities back through ref
 * arguments. In TransferTransaction, for example, the source bucket's available parts are written
 * into the ref argument before the requested quantity is checked against them.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.CRM;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Resources;
using Welririx.WorkManagement;

namespace Welririx.Inventory
{
	/// <summary>What every inventory transaction has: the quantity and the stock bucket it moves.</summary>
	public interface ITransactionCore : IComponent
	{
		bool OverrideSerial { get; set; }
		/// <summary>
		/// For a transfer this is in the source bucket's units of issue. With QuantityPerUOI 12, a
		/// Quantity of 2 moves 24 parts. A QuantityPerUOI of 0 or less counts as 1.
		/// </summary>
		double Quantity { get; set; }
		/// <summary>
		/// A transfer treats a key above 1 as chosen by the caller. Otherwise it loads the bucket
		/// from its area, location and part, and resets the key to 0 if the transfer fails, so that
		/// the next try looks the bucket up again.
		/// </summary>
		IStockInformation StockInformation { get; set; }
	}

	/// <summary>Issue of parts from stock to a work order, group project, service request or requisition (ISS; issue half of DIR).</summary>
	public interface IIssueTransaction : ITransactionCore
	{
		int TransactionNumber { get; set; }
		double ActualIssueQuantity { get; }
		string Comments { get; set; }
		IBudgetNumber SourceBudgetKey { get; set; }
		IBudgetNumber DestinationBudgetKey { get; set; }
		IWorkOrder WorkOrder { get; }
		IGroupProject GroupProject { get; }
		IServiceRequest ServiceRequestNumber { get; }
		ILineItemSingle RequisitionLineItem { get; }
		IPartCatalog Part { get; set; }
		IStockArea StockArea { get; set; }
		/// <summary>
		/// Two-dimensional tracked-parts list. For a transfer it is checked against the parts being
		/// moved. When it is not null, it is taken off the source bucket and added to the
		/// destination inside the same database transaction.
		/// </summary>
		object[,] TrackedParts { get; set; }
		IEmployee TransactionBy { get; set; }
		DateTime TransactionDateTime { get; set; }
		/// <summary>
		/// The receipt half of a direct shipment. AddDirectShipment takes that receipt's number.
		/// </summary>
		IReceiptTransaction ReceiptTransactionNumber { get; }
		string ReceivedBy { get; set; }
		IPartReserveTransaction ReservedTransactionNumber { get; }
		string TransactionLocation { get; set; }
		decimal UnitCost { get; set; }
		IUnitOfMeasure UnitOfIssue { get; }
		Result Load();
		Result AddIssue(ref double quantityAvailable, bool quantitySpecified);
		Result AddDirectShipment(int receiptTransactionNumber);
		Result ConvertToTrackedParts(int transactionNumber, int stockInformationKey, object[,] trackedParts);
		double GetUntrackedPartsForIssue(int transactionNumber);
	}

	/// <summary>Issue transactions filtered by stock bucket and work order, group project or service request.</summary>
	public interface IIssueTransactionCollection : IComponentCollection, IEnumerable
	{
		int StockInformation { get; set; }
		int WorkOrder { get; set; }
		int GroupProject { get; set; }
		int ServiceRequestNumber { get; set; }
		Result Load();
		/// <summary>
		/// Load() filters by the int keys above. This overload takes a caller-built where-list
		/// instead.
		/// </summary>
		Result Load(DBOperativeCollection wheres);
	}

	/// <summary>Receipt of parts into stock from a vendor or purchase order delivery (REC; receipt half of DIR).</summary>
	public interface IReceiptTransaction : ITransactionCore
	{
		int TransactionNumber { get; set; }
		/// <summary>
		/// Read-only here because the implementation sets the type code itself, in the way
		/// TransferTransaction sets TFR.
		/// </summary>
		string TransType { get; }
		string Comments { get; set; }
		IBudgetNumber SourceBudgetKey { get; set; }
		IBudgetNumber DestinationBudgetKey { get; set; }
		IPartCatalog Part { get; }
		IStockArea StockArea { get; set; }
		object[,] TrackedParts { get; set; }
		IEmployee TransactionBy { get; }
		DateTime TransactionDateTime { get; set; }
		decimal UnitCost { get; set; }
		string Carrier { get; set; }
		string Container { get; set; }
		IManufacturer Manufacturer { get; }
		IManufacturerCatalog ManufacturerCatalog { get; }
		double NumberReceived { get; }
		string PackSlipNumber { get; set; }
		IPurchaseOrder PurchaseOrder { get; }
		IPurchaseOrderDelivery PurchaseOrderDelivery { get; }
		IPurchaseOrderLineItem PurchaseOrderItem { get; }
		string TransactionLocation { get; }
		IVendor Vendor { get; }
		IVendorCatalog VendorCatalog { get; }
		Result AddReceipt();
		Result AddDirectShipment();
		Result ConvertToTrackedParts(int stockInformationKey, object[,] trackedParts);
		Result ConvertPartsForDirectShipment(int transactionNumber, int stockInformationKey, object[,] trackedParts);
		/// <summary>
		/// Has the same signature as IAssembleTransaction.GetActualReceivedQty, and the quantities
		/// come back through the ref arguments.
		/// </summary>
		Result GetActualReceivedQty(string transType, ref double currentQuantity, ref decimal quantity, ref double toQuantity);
		double GetTotalUntrackedParts(int stockInformationKey);
		double GetUntrackedPartsForDirectShipment(int transactionNumber);
	}

	/// <summary>Return of received parts to the vendor (RTV) or of a direct shipment (RFD).</summary>
	public interface IReturnToVendorTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		IPartCatalog Part { get; }
		IStockArea StockArea { get; }
		object[,] TrackedParts { get; set; }
		/// <summary>
		/// Points at the issue half of the direct shipment that an RFD return goes back against.
		/// </summary>
		IIssueTransaction DirectShipmentTransactionNumber { get; }
		double NumberReturned { get; }
		IPurchaseOrder PurchaseOrder { get; }
		IPurchaseOrderDelivery PurchaseOrderDelivery { get; }
		IPurchaseOrderLineItem PurchaseOrderItem { get; }
		Result AddReturnToVendor(ref double quantityAvailable, bool quantitySpecified);
		Result AddReturnFromDirectShipment(ref double quantityAvailable, bool issueQuantityDefined, bool reopenPurchaseOrder);
	}

	/// <summary>Return-to-vendor transactions matching a where-list.</summary>
	public interface IReturnToVendorTransactionCollection : IComponentCollection, IEnumerable
	{
		Result Load(DBOperativeCollection wheres);
	}

	/// <summary>Stock count adjustment (ADJ).</summary>
	public interface IStockAdjustmentTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		string Comments { get; set; }
		IBudgetNumber SourceBudgetKey { get; set; }
		IBudgetNumber DestinationBudgetKey { get; set; }
		IStockArea StockArea { get; set; }
		object[,] TrackedParts { get; set; }
		IEmployee TransactionBy { get; }
		DateTime TransactionDateTime { get; set; }
		double AdjustmentQuantity { get; set; }
		string Reason { get; set; }
		decimal UnitCost { get; set; }
		Result AddAdjustment(bool unitCostProvided);
		Result AddAdjustment(bool unitCostProvided, ref decimal averageCost, ref decimal areaAverageCost, ref decimal lastReceivedCost);
		double GetExistingTotalQty(int stockInformationKey);
	}

	/// <summary>Transfer of parts between locations or stock areas (TFR).</summary>
	public interface ITransferTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		string Comments { get; set; }
		IBudgetNumber SourceBudgetKey { get; set; }
		IBudgetNumber DestinationBudgetKey { get; set; }
		IStockArea StockArea { get; set; }
		object[,] TrackedParts { get; set; }
		IEmployee TransactionBy { get; }
		DateTime TransactionDateTime { get; set; }
		ILineItemSingle RequisitionLineItem { get; }
		/// <summary>
		/// AddTransfer overwrites this with the area of the destination bucket it actually loaded.
		/// </summary>
		IStockArea DestinationArea { get; set; }
		/// <summary>
		/// A key above 1 picks the destination bucket directly; otherwise it is loaded from its
		/// area, location and part. AddTransfer fails with 67890 when no such bucket exists, or
		/// when a location name is given but the location has no key.
		/// </summary>
		IStockInformation DestinationStockedPart { get; }
		string ReceivedBy { get; set; }
		string TransferReason { get; set; }
		/// <summary>
		/// On success the source's on-hand count drops by the parts moved and the destination's
		/// rises, with the destination's average cost weighted by quantity. For example, 10 on hand
		/// at 5.00 plus 10 arriving at 7.00 gives 20 at 6.00. A quantity of zero or less fails with
		/// 1078999, but only after both buckets load.
		/// </summary>
		Result AddTransfer(ref double quantityAvailable);
	}

	/// <summary>Reservation of stock for a work order, group project, service request or requisition (RES).</summary>
	public interface IPartReserveTransaction : ITransactionCore
	{
		int TransactionNumber { get; set; }
		string Comments { get; set; }
		IWorkOrder WorkOrder { get; }
		IGroupProject GroupProject { get; }
		IServiceRequest ServiceRequestNumber { get; }
		ILineItemSingle RequisitionLineItem { get; }
		IPartCatalog Part { get; set; }
		IStockArea StockArea { get; set; }
		IEmployee TransactionBy { get; }
		DateTime TransactionDateTime { get; set; }
		IPriority Priority { get; }
		double QuantityIssued { get; }
		double QuantityReturned { get; }
		string ReservedBy { get; set; }
		Result AddReserve(ref double quantity, bool reserveSpecified);
	}

	/// <summary>Return of issued parts to stock (RFI).</summary>
	public interface IReturnFromIssueTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		IPartCatalog Part { get; }
		IStockArea StockArea { get; }
		object[,] TrackedParts { get; set; }
		/// <summary>
		/// The issue this return goes back against.
		/// </summary>
		IIssueTransaction FromTransactionNumber { get; }
		IUnitOfMeasure UnitOfIssue { get; }
		Result AddReturnFromIssue(ref double originalQuantity);
	}

	/// <summary>Release of reserved stock (RFR).</summary>
	public interface IReturnFromReserveTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		IPartCatalog Part { get; }
		IStockArea StockArea { get; }
		/// <summary>
		/// The reservation this release reduces.
		/// </summary>
		IPartReserveTransaction FromTransactionNumber { get; }
		Result AddReturnFromReserve(ref double quantityToReturn);
	}

	/// <summary>Assembly of kits from their component parts (ASS).</summary>
	public interface IAssembleTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		string TransType { get; }
		string Comments { get; set; }
		IStockArea StockArea { get; set; }
		IEmployee TransactionBy { get; }
		DateTime TransactionDateTime { get; set; }
		Result AddAssemble(Hashtable kitStockInformation, Hashtable kitPartQuantities);
		Result SetAssembleTrackedParts(Hashtable trackedParts);
		Result GetActualReceivedQty(string transType, ref double currentQuantity, ref decimal quantity, ref double toQuantity);
	}

	/// <summary>Disassembly of kits into their component parts (DIS).</summary>
	public interface IDisassembleTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		string Comments { get; set; }
		IStockArea StockArea { get; set; }
		IEmployee TransactionBy { get; }
		DateTime TransactionDateTime { get; set; }
		Result AddDisassemble(Hashtable kitStockInformation, Hashtable kitPartQuantities);
		Result SetDisassembleTrackedParts(Hashtable trackedParts);
	}

	/// <summary>Revaluation of the average unit cost of a stock bucket (CAD).</summary>
	public interface IAverageCostAdjustmentTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		IStockArea StockArea { get; }
		decimal AdjustedCost { get; }
		Result AddCostAdjustment();
	}

	/// <summary>Reversal of a receipt or adjustment (REV).</summary>
	public interface IReverseTransaction : ITransactionCore
	{
		int TransactionNumber { get; }
		/// <summary>
		/// Typed ITransactionCore so that it can hold a transaction of any type.
		/// </summary>
		ITransactionCore TransactionNumber_Reference { get; }
		Result AddReverse(int transactionNumber);
	}

	/// <summary>Read-only view of any transaction.</summary>
	public interface ITransactionListing : IComponent
	{
		int TransactionNumber { get; set; }
		/// <summary>
		/// Read-only through the interface, although TransactionListing also has a setter.
		/// </summary>
		string TransactionType { get; }
		decimal UnitCost { get; }
		string AddedBy { get; set; }
		DateTime AddedDateTime { get; set; }
	}
}
