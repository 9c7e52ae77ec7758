using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Inventory
{
	/// <summary>
	/// An average cost adjustment (CAD) of the parts on hand in StockInformation: AdjustmentType NEW makes UnitCost the average cost,
	/// CHG adds UnitCost to it; the row records the parts on hand and the new average cost (AdjustedCost).
	/// </summary>
	public class AverageCostAdjustmentTransaction : InventoryTransaction, IAverageCostAdjustmentTransaction
	{
		[Column("REASON")] public string Reason { get { return Get<string>(); } set { Set(value); } }
		[Column("ADJTYPE")] public string AdjustmentType { get { return Get<string>(); } set { Set(value); } }
		[Column("ADJCST")] public decimal AdjustedCost { get { return Get<decimal>(); } set { Set(value); } }

		/// <summary>Sets the average cost of StockInformation (loaded by the caller); 80500 when it would be negative.</summary>
		public Result AddCostAdjustment()
		{
			IStockInformation stock = StockInformation;
			Result result = LoadStock();
			if (!result.IsSuccess)
			{
				return result;
			}
			AdjustedCost = AdjustmentType == "CHG" ? stock.AverageCost + UnitCost : UnitCost;
			if (AdjustedCost < 0)
			{
				return new Result(80500, ResultSeverity.Error, "The average cost may not be negative.");
			}

			result = BeginTransaction("AddCostAdjustment");
			TransType = "CAD";
			Part = stock.Part;
			StockArea = stock.StockArea;
			Quantity = stock.QuantityOnHand;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET AVGCOST = @p0 WHERE STKKEY = @p1", AdjustedCost, stock.StockInformationKey);
			return result + (result.IsSuccess ? CommitTransaction("AddCostAdjustment") : RollBackTransaction("AddCostAdjustment"));
		}
	}
}
