using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory.MaterialsManagement;

namespace Welririx.Inventory
{
	/// <summary>
	/// A return of stocked parts to their vendor (RTV), or of a direct shipment (RFD): one PRTTRNV row with the RMA number and reason,
	/// and the purchase order line and delivery the parts came on. Quantity is in parts; NumberReturned is the quantity the row took.
	/// </summary>
	public class ReturnToVendorTransaction : InventoryTransaction, IReturnToVendorTransaction
	{
		[Column("NUMRET")] public double NumberReturned { get { return Get<double>(); } set { Set(value); } }
		[Column("RMANO")] public string RMANumber { get { return Get<string>(); } set { Set(value); } }
		[Column("REASON")] public string Reason { get { return Get<string>(); } set { Set(value); } }
		[Column("TRNLOC")] public string TransactionLocation { get { return Get<string>(); } set { Set(value); } }
		[Column("DSTRNNO")] public IIssueTransaction DirectShipmentTransactionNumber { get { return Nav<IIssueTransaction>(); } set { Set(value); } }
		[Column("POKEY")] public IPurchaseOrder PurchaseOrder { get { return Nav<IPurchaseOrder>(); } set { Set(value); } }
		[Column("POLNKEY")] public IPurchaseOrderLineItem PurchaseOrderItem { get { return Nav<IPurchaseOrderLineItem>(); } set { Set(value); } }
		[Column("PODLVKEY")] public IPurchaseOrderDelivery PurchaseOrderDelivery { get { return Nav<IPurchaseOrderDelivery>(); } set { Set(value); } }

		/// <summary>
		/// Returns Quantity from StockInformation (loaded by the caller, in the caller's database transaction) to the vendor. Unless quantitySpecified,
		/// fails when the bucket has less on hand (68004) or less available, some being reserved (68005); quantityAvailable is then that quantity.
		/// quantitySpecified (the user chose to return all): returns what is asked, at most what is on hand.
		/// </summary>
		public Result AddReturnToVendor(ref double quantityAvailable, bool quantitySpecified)
		{
			IStockInformation stock = StockInformation;
			Result result = LoadStock();
			if (!result.IsSuccess)
			{
				return result;
			}
			if (Quantity <= 0)
			{
				return new Result(1078999, ResultSeverity.Error, "The quantity to return must be greater than zero.");
			}
			if (!quantitySpecified && Quantity > stock.QuantityOnHand)
			{
				quantityAvailable = stock.QuantityOnHand;
				return new Result(68004, ResultSeverity.Error, "Only " + quantityAvailable + " parts are on hand.");
			}
			if (!quantitySpecified && Quantity > stock.QuantityAvailable)
			{
				quantityAvailable = stock.QuantityAvailable;
				return new Result(68005, ResultSeverity.Error, "Only " + quantityAvailable + " parts are available; the others are reserved.");
			}
			quantityAvailable = stock.QuantityOnHand;
			if (Quantity > stock.QuantityOnHand)
			{
				Quantity = stock.QuantityOnHand;
			}
			result = ReturnOnDelivery(Quantity, true);
			if (!result.IsSuccess)
			{
				return result;
			}

			result = CheckTrackedParts(stock.Part, TrackedParts, Quantity, UntrackedParts(stock.StockInformationKey));
			if (!result.IsSuccess)
			{
				return result;
			}

			TransType = "RTV";
			Part = stock.Part;
			StockArea = stock.StockArea;
			UnitCost = stock.AverageCost;
			NumberReturned = Quantity;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET QTYONHAND = QTYONHAND - @p0 WHERE STKKEY = @p1", Quantity, stock.StockInformationKey);
			if (TrackedParts != null && result.IsSuccess)
			{
				result += TrackLots(stock, TrackedParts, TransactionNumber, -1, -1);
			}
			return result;
		}

		/// <summary>
		/// Counts parts returned on the purchase order delivery they came on (in its line's units of purchase), if any: 999 when that is more
		/// than the delivery received and has not yet returned; reopen sets the delivery open (A) again, so the rest can be received.
		/// </summary>
		Result ReturnOnDelivery(double parts, bool reopen)
		{
			int delivery = PurchaseOrderDelivery.PurchaseOrderDeliveryKey;
			if (delivery <= 1)
			{
				return Result.Success;
			}
			DataTable rows;
			Result result = Read("SELECT D.QTYRECVD - D.QTYRET AS UNRETURNED, CASE WHEN L.QTYPERUOP > 0 THEN L.QTYPERUOP ELSE 1 END AS PERUOP FROM INVENTORY.PODLV D"
				+ " LEFT JOIN INVENTORY.POLN L ON L.POLNKEY = D.POLNKEY WHERE D.PODLVKEY = @p0", out rows, delivery);
			if (!result.IsSuccess)
			{
				return result;
			}
			double returned = parts / Converter.CastToDouble(rows.Rows[0]["PERUOP"]);
			if (returned > Converter.CastToDouble(rows.Rows[0]["UNRETURNED"]))
			{
				return new Result(999, ResultSeverity.Error, "The quantity returned exceeds the quantity delivered on the purchase order.");
			}
			return result + Execute("UPDATE INVENTORY.PODLV SET QTYRET = QTYRET + @p0, DLVSTATUS = CASE WHEN @p1 = 1 THEN 'A' ELSE DLVSTATUS END WHERE PODLVKEY = @p2",
				returned, reopen ? 1 : 0, delivery);
		}

		/// <summary>
		/// Returns Quantity of the direct shipment DirectShipmentTransactionNumber to its vendor (RFD): received and issued at once, it moved no
		/// stock, so none moves back; the shipment counts the return (QTYRET) and so does the purchase order delivery it came on, reopened when
		/// reopenPurchaseOrder (999 when that delivery received less). Unless issueQuantityDefined, more than the shipment has left fails 68000,
		/// quantityAvailable then the quantity left. The serial numbers or lots returned (TrackedParts, checked as CheckTrackedParts does against
		/// the shipment's untracked parts) get lot rows, and the shipment's lot rows count them returned.
		/// </summary>
		public Result AddReturnFromDirectShipment(ref double quantityAvailable, bool issueQuantityDefined, bool reopenPurchaseOrder)
		{
			IssueTransaction shipment = (IssueTransaction)DirectShipmentTransactionNumber;
			Result result = shipment.LoadByKey();
			if (!result.IsSuccess || shipment.TransType != "DIR")
			{
				return result + new Result(1078999, ResultSeverity.Error, "Choose the direct shipment returned.");
			}
			if (Quantity <= 0)
			{
				return new Result(1078999, ResultSeverity.Error, "The quantity to return must be greater than zero.");
			}
			quantityAvailable = shipment.ActualIssueQuantity;
			if (!issueQuantityDefined && Quantity > quantityAvailable)
			{
				return new Result(68000, ResultSeverity.Error, "Only " + quantityAvailable + " parts of the direct shipment are left to return.");
			}
			Quantity = System.Math.Min(Quantity, quantityAvailable);

			ReceiptTransaction received = new ReceiptTransaction { TransactionNumber = shipment.TransactionNumber };
			result = CheckTrackedParts(shipment.Part, TrackedParts, Quantity, received.GetUntrackedPartsForDirectShipment(shipment.TransactionNumber));
			if (!result.IsSuccess)
			{
				return result;
			}
			result = received.LoadByKey();
			PurchaseOrder = received.PurchaseOrder;
			PurchaseOrderItem = received.PurchaseOrderItem;
			PurchaseOrderDelivery = received.PurchaseOrderDelivery;
			result += ReturnOnDelivery(Quantity, reopenPurchaseOrder);
			if (!result.IsSuccess)
			{
				return result;
			}

			TransType = "RFD";
			Part = shipment.Part;
			StockArea = shipment.StockArea;
			UnitCost = shipment.UnitCost;
			NumberReturned = Quantity;
			Stamp();
			result += Add();
			if (TrackedParts != null && result.IsSuccess)
			{
				result += TrackLots(NoStock(shipment.Part), TrackedParts, TransactionNumber, 0, -1, shipment.TransactionNumber);
			}
			return result + Execute("UPDATE INVENTORY.PRTTRNV SET QTYRET = QTYRET + @p0 WHERE TRNNO = @p1", Quantity, shipment.TransactionNumber);
		}
	}

	/// <summary>Transactions of PRTTRNV as returns to vendor, matching a where-list.</summary>
	public class ReturnToVendorTransactionCollection : ComponentCollection<ReturnToVendorTransaction>, IReturnToVendorTransactionCollection
	{
	}
}
