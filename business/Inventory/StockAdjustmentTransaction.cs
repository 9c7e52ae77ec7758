using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Inventory
{
	/// <summary>
	/// A stock adjustment (ADJ): Quantity is the new quantity on hand of StockInformation; the row records the difference
	/// (AdjustmentQuantity), the reason and the unit cost of the parts added or taken.
	/// </summary>
	public class StockAdjustmentTransaction : InventoryTransaction, IStockAdjustmentTransaction
	{
		[Column("ADJQTY")] public double AdjustmentQuantity { get { return Get<double>(); } set { Set(value); } }
		[Column("REASON")] public string Reason { get { return Get<string>(); } set { Set(value); } }

		/// <summary>AdjustmentQuantity x UnitCost: the cost of the parts added or taken.</summary>
		public decimal TotalCostOfAdjustment { get { return UnitCost * (decimal)AdjustmentQuantity; } }

		public Result AddAdjustment(bool unitCostProvided)
		{
			decimal averageCost = 0, areaAverageCost = 0, lastReceivedCost = 0;
			return AddAdjustment(unitCostProvided, ref averageCost, ref areaAverageCost, ref lastReceivedCost);
		}

		/// <summary>
		/// Sets the quantity on hand of StockInformation (loaded by the caller) to Quantity. Fails with 67996 when that is the quantity on hand,
		/// and with 67997 when parts are added and no unit cost was provided; the bucket's average cost, the part's average cost in the stock area
		/// and the bucket's last received cost are given back to choose from. Parts added at UnitCost count in the average cost; parts taken
		/// leave at the average cost.
		/// </summary>
		public Result AddAdjustment(bool unitCostProvided, ref decimal averageCost, ref decimal areaAverageCost, ref decimal lastReceivedCost)
		{
			IStockInformation stock = StockInformation;
			Result result = LoadStock();
			DataTable rows;
			result += Read("SELECT ISNULL(S.LSTRECDCST, 0), (SELECT ISNULL(SUM(A.QTYONHAND * A.AVGCOST) / NULLIF(SUM(A.QTYONHAND), 0), 0) FROM INVENTORY.PRTSTK A"
				+ " WHERE A.PRTKEY = S.PRTKEY AND A.STKAREAKEY = S.STKAREAKEY AND A.DELETED = 0 AND A.QTYONHAND > 0) FROM INVENTORY.PRTSTK S WHERE S.STKKEY = @p0",
				out rows, stock.StockInformationKey);
			if (!result.IsSuccess)
			{
				return result;
			}
			averageCost = stock.AverageCost;
			lastReceivedCost = Convert.ToDecimal(rows.Rows[0][0]);
			areaAverageCost = Convert.ToDecimal(rows.Rows[0][1]);
			AdjustmentQuantity = Quantity - stock.QuantityOnHand;
			if (AdjustmentQuantity == 0)
			{
				return new Result(67996, ResultSeverity.Error, "The quantity given is the quantity on hand.");
			}
			if (AdjustmentQuantity > 0 && !unitCostProvided)
			{
				return new Result(67997, ResultSeverity.Error, "Give the unit cost of the parts added.");
			}
			int sign = AdjustmentQuantity > 0 ? 1 : -1;
			result = CheckTrackedParts(stock.Part, TrackedParts, sign * AdjustmentQuantity, sign > 0 ? 0 : UntrackedParts(stock.StockInformationKey));
			if (!result.IsSuccess)
			{
				return result;
			}
			double held = Math.Max(stock.QuantityOnHand, 0);
			if (AdjustmentQuantity < 0)
			{
				UnitCost = stock.AverageCost;
			}
			decimal average = AdjustmentQuantity > 0 ? ((decimal)held * stock.AverageCost + (decimal)AdjustmentQuantity * UnitCost) / (decimal)(held + AdjustmentQuantity) : stock.AverageCost;

			result = BeginTransaction("AddAdjustment");
			TransType = "ADJ";
			Part = stock.Part;
			StockArea = stock.StockArea;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET QTYONHAND = @p0, AVGCOST = @p1 WHERE STKKEY = @p2", Quantity, average, stock.StockInformationKey);
			if (TrackedParts != null && result.IsSuccess)
			{
				result += TrackLots(stock, TrackedParts, TransactionNumber, sign, sign);
			}
			return result + (result.IsSuccess ? CommitTransaction("AddAdjustment") : RollBackTransaction("AddAdjustment"));
		}

		/// <summary>The quantity on hand of the stock bucket.</summary>
		public double GetExistingTotalQty(int stockInformationKey)
		{
			DataTable rows;
			Read("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = @p0", out rows, stockInformationKey);
			return rows == null || rows.Rows.Count == 0 ? 0 : Converter.CastToDouble(rows.Rows[0][0]);
		}
	}
}
