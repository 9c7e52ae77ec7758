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
			if (stock.StockInformationKey <= 1)
			{
				return new Result(67890, ResultSeverity.Error, "This part is not stored in this location.");
			}
			Result result = stock.LoadByKey();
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

		/// <summary>The return of a direct shipment (RFD) is the direct shipment job's.</summary>
		public Result AddReturnFromDirectShipment(ref double quantityAvailable, bool issueQuantityDefined, bool reopenPurchaseOrder)
		{
			return new Result(1078999, ResultSeverity.Error, "The return of a direct shipment is not available here.");
		}
	}
}
