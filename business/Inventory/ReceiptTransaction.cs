using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Resources;

namespace Welririx.Inventory
{
	/// <summary>
	/// A receipt of parts into a stock bucket from a vendor or a purchase order delivery (REC), or the receipt half of a direct shipment (DIR):
	/// one PRTTRNV row. Quantity and UnitCost are in units of purchase; the bucket gets NumberReceived = Quantity x the vendor catalog's
	/// parts per unit of purchase.
	/// </summary>
	public class ReceiptTransaction : InventoryTransaction, IReceiptTransaction
	{
		[Column("NUMRECVD")] public double NumberReceived { get { return Get<double>(); } set { Set(value); } }
		[Column("VNDKEY")] public IVendor Vendor { get { return Nav<IVendor>(); } set { Set(value); } }
		[Column("VNDCATKEY")] public IVendorCatalog VendorCatalog { get { return Nav<IVendorCatalog>(); } set { Set(value); } }
		[Column("MFRKEY")] public IManufacturer Manufacturer { get { return Nav<IManufacturer>(); } set { Set(value); } }
		[Column("MFRCATKEY")] public IManufacturerCatalog ManufacturerCatalog { get { return Nav<IManufacturerCatalog>(); } set { Set(value); } }
		[Column("POKEY")] public IPurchaseOrder PurchaseOrder { get { return Nav<IPurchaseOrder>(); } set { Set(value); } }
		[Column("POLNKEY")] public IPurchaseOrderLineItem PurchaseOrderItem { get { return Nav<IPurchaseOrderLineItem>(); } set { Set(value); } }
		[Column("PODLVKEY")] public IPurchaseOrderDelivery PurchaseOrderDelivery { get { return Nav<IPurchaseOrderDelivery>(); } set { Set(value); } }
		[Column("PACKSLIP")] public string PackSlipNumber { get { return Get<string>(); } set { Set(value); } }
		/// <summary>Y once the receipt is linked to an invoice (InvoiceReceipt); set by the invoice, never by the receipt.</summary>
		[Column("{0}.USEDONINV")] public string HasUsedOnInvoice { get { return Get<string>(); } set { Set(value); } }
		[Column("CARRIER")] public string Carrier { get { return Get<string>(); } set { Set(value); } }
		[Column("CONTAINER")] public string Container { get { return Get<string>(); } set { Set(value); } }
		[Column("TRNLOC")] public string TransactionLocation { get { return Get<string>(); } set { Set(value); } }

		/// <summary>Parts (stock units) in one unit of purchase: the vendor catalog's, 1 when it gives none.</summary>
		public double QuantityPerUnitOfPurchase
		{
			// A vendor catalog giving 12 per case receives 3 cases as 36 parts; a figure of 0 or
			// less counts as 1, so the cost division below never divides by zero.
			get { return VendorCatalog.QuantityPerUnitOfPurchase > 0 ? VendorCatalog.QuantityPerUnitOfPurchase : 1; }
			// This writes the vendor catalog's own figure, not the fallback of 1.
			set { VendorCatalog.QuantityPerUnitOfPurchase = value; }
		}

		/// <summary>
		/// Receives Quantity into StockInformation (loaded by the caller): the bucket's quantity on hand rises by NumberReceived, its average cost
		/// is averaged over the parts on hand and received, its last received cost and date are the receipt's; against a purchase order delivery
		/// the delivery counts Quantity received. Fails 67990 without a unit cost or a packing slip, 2145999 with a packing slip and no vendor.
		/// </summary>
		public Result AddReceipt()
		{
			IStockInformation stock = StockInformation;
			Result result = LoadStock();
			if (!result.IsSuccess)
			{
				return result;
			}
			// The row records the bucket's part and area, whatever the caller set.
			Part = stock.Part;
			StockArea = stock.StockArea;
			return Receive("REC", stock);
		}

		/// <summary>
		/// The receipt half of a direct shipment (DIR) of Quantity of Part to StockArea: received and issued at once, so no stock bucket changes;
		/// the purchase order delivery counts it as a receipt does, and its serial numbers or lots get lot rows of the transaction. The issue half
		/// (IssueTransaction.AddDirectShipment) completes this row.
		/// </summary>
		public Result AddDirectShipment()
		{
			return Receive("DIR", null);
		}

		/// <summary>The row of a receipt of type transType, and the stock bucket (if any) and purchase order delivery it raises; the checks of AddReceipt.</summary>
		Result Receive(string transType, IStockInformation stock)
		{
			Result result = Result.Success;
			if (Quantity <= 0)
			{
				return new Result(1078999, ResultSeverity.Error, "The quantity to receive must be greater than zero.");
			}
			// Either a unit cost or a packing slip is required; both may be given.
			if (UnitCost <= 0 && PackSlipNumber.Trim().Length == 0)
			{
				return new Result(67990, ResultSeverity.Error, "Unit cost or packing slip number must be entered.");
			}
			// The vendor is loaded only when a code was typed; a key of 1 or less after that means
			// no vendor.
			if (Vendor.Code.Trim().Length > 0)
			{
				result += Vendor.LoadByID();
			}
			if (PackSlipNumber.Trim().Length > 0 && Vendor.VendorKey <= 1)
			{
				return new Result(2145999, ResultSeverity.Error, "A vendor is required.");
			}
			if (Manufacturer.Code.Trim().Length > 0)
			{
				result += Manufacturer.Load();
			}
			// Tracked parts are counted in stock units: 3 cases of 12 need 36 serial numbers.
			result += CheckTrackedParts(Part, TrackedParts, Quantity * QuantityPerUnitOfPurchase, 0);
			if (!result.IsSuccess)
			{
				return result;
			}

			// From here on the row, the bucket and the delivery change together or are rolled back
			// together.
			result = BeginTransaction("AddReceipt");
			TransType = transType;
			NumberReceived = Quantity * QuantityPerUnitOfPurchase;
			Stamp();
			result += Add();
			if (stock != null)
			{
				// AVGCOST is assigned before QTYONHAND, so it averages over the quantity held
				// before the receipt. With 10 on hand at 2.00 and 3 cases at 36.00 each of 12, the
				// average is (20 + 108) / 46 = 2.7826 and the last received cost 36 / 12 = 3.00
				// per part. When on hand plus received is 0 or less the average is kept, avoiding
				// a division by zero.
				result += Execute("UPDATE INVENTORY.PRTSTK SET AVGCOST = CASE WHEN QTYONHAND + @p0 > 0 THEN ROUND((QTYONHAND * AVGCOST + @p1) / (QTYONHAND + @p0), 4)"
					+ " ELSE AVGCOST END, QTYONHAND = QTYONHAND + @p0, LSTRECDCST = @p2, LSTRECDDT = @p3 WHERE STKKEY = @p4",
					NumberReceived, UnitCost * (decimal)Quantity, UnitCost / (decimal)QuantityPerUnitOfPurchase, TransactionDateTime, stock.StockInformationKey);
			}
			// A key above 1 names a delivery; the delivery counts units of purchase (Quantity),
			// the bucket counts parts.
			if (PurchaseOrderDelivery.PurchaseOrderDeliveryKey > 1)
			{
				result += Execute("UPDATE INVENTORY.PODLV SET QTYRECVD = QTYRECVD + @p0 WHERE PODLVKEY = @p1", Quantity, PurchaseOrderDelivery.PurchaseOrderDeliveryKey);
			}
			if (TrackedParts != null && result.IsSuccess)
			{
				// Lots are written only after every earlier step has succeeded; a direct shipment
				// passes NoStock(Part) and 0 where a receipt passes its bucket and 1.
				result += TrackLots(stock ?? NoStock(Part), TrackedParts, TransactionNumber, stock != null ? 1 : 0, 1);
			}
			return result + (result.IsSuccess ? CommitTransaction("AddReceipt") : RollBackTransaction("AddReceipt"));
		}

		/// <summary>The parts received (currentQuantity), the quantity received in units of purchase (quantity) and the parts in one unit of purchase (toQuantity).</summary>
		public Result GetActualReceivedQty(string transType, ref double currentQuantity, ref decimal quantity, ref double toQuantity)
		{
			// 3 cases of 12 give currentQuantity 36, quantity 3 and toQuantity 12.
			toQuantity = QuantityPerUnitOfPurchase;
			quantity = (decimal)Quantity;
			currentQuantity = Quantity * toQuantity;
			return Result.Success;
		}

		/// <summary>Parts on hand in the bucket that have no lot (serial) row.</summary>
		public double GetTotalUntrackedParts(int stockInformationKey)
		{
			return UntrackedParts(stockInformationKey);
		}

		/// <summary>Parts received by direct shipment transactionNumber (net of returns) that have no lot row.</summary>
		public double GetUntrackedPartsForDirectShipment(int transactionNumber)
		{
			DataTable rows;
			// Received less returned, less the lot quantities net of their returns. For 36
			// received, 4 returned and lots of 20 with 2 returned, the result is 36 - 4 - 18 = 14.
			// ISNULL gives 0 when there are no lot rows.
			Read("SELECT T.NUMRECVD - T.QTYRET - ISNULL((SELECT SUM(L.QTY - ISNULL(L.QTYRETURN, 0)) FROM INVENTORY.PRTLTTN L WHERE L.TRNNO = T.TRNNO), 0)"
				+ " FROM INVENTORY.PRTTRNV T WHERE T.TRNNO = @p0",
				out rows, transactionNumber);
			// An unknown transaction gives 0.
			return rows == null || rows.Rows.Count == 0 ? 0 : Converter.CastToDouble(rows.Rows[0][0]);
		}

		/// <summary>Names the serial numbers or lots of parts on hand in the bucket that have none: a lot row each (1254898 when more than those).</summary>
		public Result ConvertToTrackedParts(int stockInformationKey, object[,] trackedParts)
		{
			StockInformation stock = new StockInformation { StockInformationKey = stockInformationKey };
			Result result = stock.LoadByKey();
			// The count is checked only once the bucket has loaded; a failed load is returned as
			// it is.
			if (result.IsSuccess && TrackedCount(stock.Part, trackedParts) > UntrackedParts(stockInformationKey))
			{
				return new Result(1254898, ResultSeverity.Error, "More tracked parts were given than the bucket has untracked parts.");
			}
			return result.IsSuccess ? TrackLots(stock, trackedParts, 1, 1, 1) : result;
		}

		/// <summary>
		/// Names the serial numbers or lots of parts that direct shipment transactionNumber received untracked: a lot row each (1254898 when more
		/// than those). A direct shipment has no stock bucket, so stockInformationKey names none.
		/// </summary>
		public Result ConvertPartsForDirectShipment(int transactionNumber, int stockInformationKey, object[,] trackedParts)
		{
			ReceiptTransaction shipment = new ReceiptTransaction { TransactionNumber = transactionNumber };
			Result result = shipment.LoadByKey();
			// The untracked count of the shipment caps how many parts can be named.
			return result.IsSuccess ? ConvertTrackedParts(NoStock(shipment.Part), transactionNumber, trackedParts, GetUntrackedPartsForDirectShipment(transactionNumber), 1) : result;
		}
	}
}
