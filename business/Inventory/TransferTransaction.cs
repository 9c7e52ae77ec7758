using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory.MaterialsManagement;

namespace Welririx.Inventory
{
	/// <summary>
	/// A transfer of parts from one stock bucket to the part's bucket at another location or stock area (TFR): one PRTTRNV row naming both.
	/// Quantity is in the source's units of issue; the buckets move Quantity x QuantityPerUOI parts (stock units).
	/// </summary>
	public class TransferTransaction : InventoryTransaction, ITransferTransaction
	{
		[Column("STKLOCKEY1")] IStockLocation DestinationLocation { get { return Nav<IStockLocation>(); } set { Set(value); } }
		[Column("DSTSTKAREAKEY")] public IStockArea DestinationArea { get { return Nav<IStockArea>(); } set { Set(value); } }
		[Column("DSTSTKKEY")] public IStockInformation DestinationStockedPart { get { return Nav<IStockInformation>(); } set { Set(value); } }
		[Column("RECVDBY")] public string ReceivedBy { get { return Get<string>(); } set { Set(value); } }
		[Column("REASON")] public string TransferReason { get { return Get<string>(); } set { Set(value); } }
		[Column("REQLNKEY")] public ILineItemSingle RequisitionLineItem { get { return Nav<ILineItemSingle>(); } set { Set(value); } }

		/// <summary>
		/// Moves Quantity from StockInformation to DestinationStockedPart (each loaded by the key the caller set, else by its area, location and part):
		/// the source's parts on hand go down, the destination's up, its average cost taking them at the source's average cost; a requisition
		/// line set counts them as issued. Fails with 67890 when the part is not stocked at either end (or the destination location named was not found), 67891 when the source has fewer parts
		/// available (quantityAvailable is then those), 67894 when it has none; a bucket found by area, location and part is then let go, so that
		/// the next try finds it from the values then given.
		/// </summary>
		public Result AddTransfer(ref double quantityAvailable)
		{
			IStockInformation stock = StockInformation, destination = DestinationStockedPart;
			bool sourceChosen = stock.StockInformationKey > 1, destinationChosen = destination.StockInformationKey > 1;
			Result result = Move(stock, destination, ref quantityAvailable);
			if (!result.IsSuccess && !sourceChosen)
			{
				stock.StockInformationKey = 0;
			}
			if (!result.IsSuccess && !destinationChosen)
			{
				destination.StockInformationKey = 0;
			}
			return result;
		}

		Result Move(IStockInformation stock, IStockInformation destination, ref double quantityAvailable)
		{
			Result result = stock.Load();
			if (result.IsNoDataFound)
			{
				return new Result(67890, ResultSeverity.Error, "This part is not stored in this location.");
			}
			IStockLocation location = destination.StockLocation;
			result += location.StockLocationKey > 0 || string.IsNullOrWhiteSpace(location.LocationName) ? destination.Load() : Result.NoDataFound;
			if (result.IsNoDataFound)
			{
				return new Result(67890, ResultSeverity.Error, "This part is not stored in the destination location.");
			}
			quantityAvailable = stock.QuantityAvailable;
			double parts = Quantity * (stock.QuantityPerUOI > 0 ? stock.QuantityPerUOI : 1);
			if (!result.IsSuccess)
			{
				return result;
			}
			if (Quantity <= 0)
			{
				return new Result(1078999, ResultSeverity.Error, "The quantity to transfer must be greater than zero.");
			}
			if (parts > quantityAvailable)
			{
				return quantityAvailable > 0 ? new Result(67891, ResultSeverity.Error, "Only " + quantityAvailable + " parts are available.")
					: new Result(67894, ResultSeverity.Error, "No parts are available.");
			}
			result = CheckTrackedParts(stock.Part, TrackedParts, parts, UntrackedParts(stock.StockInformationKey));
			if (!result.IsSuccess)
			{
				return result;
			}
			ILineItemSingle line = RequisitionLineItem;

			result = BeginTransaction("AddTransfer");
			TransType = "TFR";
			Part = stock.Part;
			StockArea = stock.StockArea;
			DestinationArea = destination.StockArea;
			DestinationLocation = destination.StockLocation;
			UnitCost = stock.AverageCost;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET QTYONHAND = QTYONHAND - @p0 WHERE STKKEY = @p1", parts, stock.StockInformationKey);
			result += Execute("UPDATE INVENTORY.PRTSTK SET AVGCOST = CASE WHEN QTYONHAND > 0 THEN (QTYONHAND * AVGCOST + @p0 * @p1) / (QTYONHAND + @p0) ELSE @p1 END,"
				+ " QTYONHAND = QTYONHAND + @p0 WHERE STKKEY = @p2", parts, UnitCost, destination.StockInformationKey);
			if (line.LineItemSingleKey > 1)
			{
				result += Execute("UPDATE INVENTORY.REQLN SET STATUS = CASE WHEN QTYISS + @p0 >= QTY THEN 'I' ELSE STATUS END, QTYISS = QTYISS + @p0 WHERE REQLNKEY = @p1",
					Quantity, line.LineItemSingleKey);
			}
			if (TrackedParts != null && result.IsSuccess)
			{
				result += TrackLots(stock, TrackedParts, TransactionNumber, -1, -1);
				result += TrackLots(destination, TrackedParts, TransactionNumber, 1, 1);
			}
			return result + (result.IsSuccess ? CommitTransaction("AddTransfer") : RollBackTransaction("AddTransfer"));
		}
	}
}
