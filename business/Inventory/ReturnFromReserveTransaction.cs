using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Inventory
{
	/// <summary>
	/// A release of reserved parts (RFR): one PRTTRNV row pointing at the reservation (FromTransactionNumber), whose returned quantity
	/// it counts; the bucket's reserved parts (QTYRSV) fall by Quantity x QuantityPerUOI.
	/// </summary>
	public class ReturnFromReserveTransaction : InventoryTransaction, IReturnFromReserveTransaction
	{
		[Column("RSVBY")] public string ReservedBy { get { return Get<string>(); } set { Set(value); } }
		[Column("TRNLOC")] public string TransactionLocation { get { return Get<string>(); } set { Set(value); } }

		/// <summary>The reservation returned from, read once its number is given.</summary>
		[Column("FROMTRNNO")]
		public IPartReserveTransaction FromTransactionNumber
		{
			get
			{
				PartReserveTransaction reserve = (PartReserveTransaction)Nav<IPartReserveTransaction>();
				reserve.Read();
				return reserve;
			}
			set { Set(value); }
		}

		/// <summary>
		/// Returns Quantity of the reservation FromTransactionNumber to the bucket's available parts. Fails with 68000 when the reservation
		/// holds less (quantityToReturn is then what it holds).
		/// </summary>
		public Result AddReturnFromReserve(ref double quantityToReturn)
		{
			IStockInformation stock = StockInformation;
			// The reservation is taken once so the object loaded below is the one read from.
			IPartReserveTransaction reserve = FromTransactionNumber;
			Result result = LoadStock() + reserve.LoadByKey();
			// This is set before the load result is checked. For example, 10 reserved with 4
			// issued and 3 returned leaves 3.
			quantityToReturn = reserve.Quantity - (reserve.QuantityIssued + reserve.QuantityReturned);
			if (!result.IsSuccess)
			{
				return result;
			}
			if (Quantity <= 0)
			{
				return new Result(1078999, ResultSeverity.Error, "The quantity to return must be greater than zero.");
			}
			if (Quantity > quantityToReturn)
			{
				return new Result(68000, ResultSeverity.Error, "The reservation holds only " + quantityToReturn + ".");
			}

			// This is added to the load results so their messages are kept.
			result += BeginTransaction("AddReturnFromReserve");
			TransType = "RFR";
			Part = stock.Part;
			StockArea = stock.StockArea;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET QTYRSV = QTYRSV - @p0 WHERE STKKEY = @p1",
				Quantity * (stock.QuantityPerUOI > 0 ? stock.QuantityPerUOI : 1), stock.StockInformationKey);
			result += Execute("UPDATE INVENTORY.PRTTRNV SET QTYRET = QTYRET + @p0 WHERE TRNNO = @p1", Quantity, reserve.TransactionNumber);
			return result + (result.IsSuccess ? CommitTransaction("AddReturnFromReserve") : RollBackTransaction("AddReturnFromReserve"));
		}
	}
}
