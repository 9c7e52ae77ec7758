using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Inventory
{
	/// <summary>
	/// The reversal (REV) of a receipt or a stock adjustment: one PRTTRNV row whose Quantity is the change it made to the quantity on hand
	/// of the reversed transaction's stock bucket (TransactionNumber_Reference, REFTRNNO), and one PRTTRNREV row joining the two.
	/// </summary>
	public class ReverseTransaction : InventoryTransaction, IReverseTransaction
	{
		[Column("REFTRNNO")] public ITransactionCore TransactionNumber_Reference { get { return Nav<ITransactionCore>(); } set { Set(value); } }
		/// <summary>The transaction reversed, under the name the viewer's link reads (TransactionInfoViewerApplet.OnReverseTransactionInfoViewer).</summary>
		public ITransactionCore ReverseTransactionNumber { get { return TransactionNumber_Reference; } }
		[Column("REASON")] public string Reason { get { return Get<string>(); } set { Set(value); } }

		/// <summary>
		/// Reverses receipt or adjustment transactionNumber: the parts it put into its stock bucket are taken back out (those it took are put back)
		/// and the average cost is that of the parts left without them; a receipt against a purchase order delivery no longer counts on it.
		/// Fails 70520 when there is no such transaction, 70510 when it is neither a receipt nor an adjustment, 70530 when it was reversed before
		/// and 70540 when the parts it put in are no longer all on hand.
		/// </summary>
		public Result AddReverse(int transactionNumber)
		{
			TransactionListing listing = new TransactionListing();
			listing.TransactionNumber = transactionNumber;
			Result result = listing.LoadByKey();
			if (transactionNumber <= 1 || result.IsNoDataFound)
			{
				return new Result(70520, ResultSeverity.Error, "The transaction number does not exist.");
			}
			if (!result.IsSuccess)
			{
				return result;
			}
			InventoryTransaction original;
			if (listing.TransactionType == "REC")
			{
				original = new ReceiptTransaction();
			}
			else if (listing.TransactionType == "ADJ")
			{
				original = new StockAdjustmentTransaction();
			}
			else
			{
				return new Result(70510, ResultSeverity.Error, "Only receipt and adjustment transactions may be reversed.");
			}
			original.TransactionNumber = transactionNumber;
			result = original.LoadByKey();
			DataTable rows;
			result += Read("SELECT COUNT(*) FROM INVENTORY.PRTTRNREV WHERE REVTRNNO = @p0", out rows, transactionNumber);
			if (!result.IsSuccess)
			{
				return result;
			}
			if (Converter.CastToInt(rows.Rows[0][0]) > 0)
			{
				return new Result(70530, ResultSeverity.Error, "This transaction has already been reversed.");
			}

			// The parts the transaction put into the bucket (negative when it took them) and what they cost.
			ReceiptTransaction receipt = original as ReceiptTransaction;
			double parts = receipt != null ? receipt.NumberReceived : ((StockAdjustmentTransaction)original).AdjustmentQuantity;
			decimal cost = original.UnitCost * (decimal)(receipt != null ? receipt.Quantity : parts);
			IStockInformation stock = original.StockInformation;
			result = stock.LoadByKey();
			if (!result.IsSuccess)
			{
				return result;
			}
			if (stock.QuantityOnHand < parts)
			{
				return new Result(70540, ResultSeverity.Error, "The parts the transaction put into stock are no longer all on hand.");
			}

			result = BeginTransaction("AddReverse");
			TransType = "REV";
			Part = original.Part;
			StockArea = original.StockArea;
			StockInformation = stock;
			Quantity = -parts;
			UnitCost = original.UnitCost;
			TransactionNumber_Reference = (ITransactionCore)original;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET AVGCOST = CASE WHEN QTYONHAND - @p0 > 0 THEN ROUND((QTYONHAND * AVGCOST - @p1) / (QTYONHAND - @p0), 4)"
				+ " ELSE AVGCOST END, QTYONHAND = QTYONHAND - @p0 WHERE STKKEY = @p2", parts, cost, stock.StockInformationKey);
			if (receipt != null && receipt.PurchaseOrderDelivery.PurchaseOrderDeliveryKey > 1)
			{
				result += Execute("UPDATE INVENTORY.PODLV SET QTYRECVD = QTYRECVD - @p0 WHERE PODLVKEY = @p1", receipt.Quantity, receipt.PurchaseOrderDelivery.PurchaseOrderDeliveryKey);
			}
			result += Execute("INSERT INTO INVENTORY.PRTTRNREV (REVTRNNO, TRNNO) VALUES (@p0, @p1)", transactionNumber, TransactionNumber);
			return result + (result.IsSuccess ? CommitTransaction("AddReverse") : RollBackTransaction("AddReverse"));
		}
	}
}
