using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Inventory
{
	/// <summary>
	/// A return of issued parts to stock (RFI): one PRTTRNV row pointing at the issue (FROMTRNNO). Quantity is in the issue's units of issue;
	/// the bucket takes back Quantity x QuantityPerUOI parts and the issue counts Quantity as returned.
	/// </summary>
	public class ReturnFromIssueTransaction : InventoryTransaction, IReturnFromIssueTransaction
	{
		[Column("FROMTRNNO")] public IIssueTransaction FromTransactionNumber { get { return Nav<IIssueTransaction>(); } set { Set(value); } }
		[Column("UOIKEY")] public IUnitOfMeasure UnitOfIssue { get { return Nav<IUnitOfMeasure>(); } set { Set(value); } }
		[Column("RECVDBY")] public string ReceivedBy { get { return Get<string>(); } set { Set(value); } }
		[Column("TRNLOC")] public string TransactionLocation { get { return Get<string>(); } set { Set(value); } }
		[Column("REASON")] public string Reason { get { return Get<string>(); } set { Set(value); } }

		/// <summary>Quantity x the issue's parts per unit of issue, as the return page shows it.</summary>
		public double PartsReturned { get { return Quantity * FromTransactionNumber.StockInformation.QuantityPerUOI; } }

		/// <summary>
		/// Returns Quantity of issue FromTransactionNumber to StockInformation (loaded by the caller, in the caller's database transaction).
		/// Fails with 68000 when the issue has less left (issued, net of returns); originalQuantity is then what it has left. The serial numbers or
		/// lots returned (TrackedParts) go back to the bucket's lots and count as returned on the issue's lot rows.
		/// </summary>
		public Result AddReturnFromIssue(ref double originalQuantity)
		{
			IStockInformation stock = StockInformation;
			IIssueTransaction issue = FromTransactionNumber;
			Result result = LoadStock() + issue.LoadByKey();
			originalQuantity = issue.ActualIssueQuantity;
			if (!result.IsSuccess)
			{
				return result;
			}
			if (Quantity <= 0)
			{
				return new Result(1078999, ResultSeverity.Error, "The quantity to return must be greater than zero.");
			}
			if (Quantity > originalQuantity)
			{
				return new Result(68000, ResultSeverity.Error, "Only " + originalQuantity + " of the issue are left to return.");
			}

			double parts = Quantity * (stock.QuantityPerUOI > 0 ? stock.QuantityPerUOI : 1);
			result = CheckTrackedParts(stock.Part, TrackedParts, parts, issue.GetUntrackedPartsForIssue(issue.TransactionNumber));
			if (!result.IsSuccess)
			{
				return result;
			}

			TransType = "RFI";
			Part = stock.Part;
			StockArea = stock.StockArea;
			UnitOfIssue = stock.IssueUnitOfMeasure;
			UnitCost = issue.UnitCost;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET QTYONHAND = QTYONHAND + @p0 WHERE STKKEY = @p1", parts, stock.StockInformationKey);
			if (TrackedParts != null && result.IsSuccess)
			{
				result += TrackLots(stock, TrackedParts, TransactionNumber, 1, 1, issue.TransactionNumber);
			}
			return result + Execute("UPDATE INVENTORY.PRTTRNV SET QTYRET = QTYRET + @p0 WHERE TRNNO = @p1", Quantity, issue.TransactionNumber);
		}
	}
}
