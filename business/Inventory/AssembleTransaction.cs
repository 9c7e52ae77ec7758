using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Inventory
{
	/// <summary>
	/// Assembly of Quantity kits (ASS) into StockInformation (the kit's bucket, loaded by the caller) from the kit's parts (PRTSUB):
	/// an ASS row for the kits, and an ASS row for each part bucket consumed (REFTRNNO = the kits' transaction).
	/// </summary>
	public class AssembleTransaction : KitTransaction, IAssembleTransaction
	{
		public Result SetAssembleTrackedParts(Hashtable trackedParts)
		{
			TrackedKitParts = trackedParts;
			return Result.Success;
		}

		/// <summary>Parts received: the kits assembled (a kit is received as one part).</summary>
		public Result GetActualReceivedQty(string transType, ref double currentQuantity, ref decimal quantity, ref double toQuantity)
		{
			currentQuantity = Quantity;
			quantity = (decimal)Quantity;
			toQuantity = Quantity;
			return Result.Success;
		}

		/// <summary>
		/// Takes from each part bucket the quantity chosen (kitStockInformation: part number -> rows StkKey, AvailableQty) and receives Quantity kits
		/// at the cost of the parts taken. 999 when the part is not a kit, 998 for a quantity not above zero, 1078999 when the quantities chosen of a part
		/// are not Quantity x its quantity per kit (kitPartQuantities), 997 when a bucket has fewer parts on hand than chosen. A tracked kit's serial numbers or
		/// lots (1254994 without them) go into its bucket's lots; those chosen of a tracked part leave the first bucket of the part (1254996 when not as many).
		/// </summary>
		public Result AddAssemble(Hashtable kitStockInformation, Hashtable kitPartQuantities)
		{
			IStockInformation kit = StockInformation;
			IKitPartCollection parts;
			Result result = LoadKit(out parts);
			if (!result.IsSuccess)
			{
				return result;
			}
			Hashtable tracked = TrackedKitParts ?? new Hashtable();
			result = CheckTrackedParts(kit.Part, tracked[kit.Part.PartNumber] as object[,], Quantity, 0);
			if (!result.IsSuccess)
			{
				return result;
			}
			decimal cost = 0;
			foreach (IKitPart part in parts)
			{
				DataTable rows = kitStockInformation[part.Kit.PartNumber] as DataTable ?? new DataTable();
				double chosen = 0;
				foreach (DataRow row in rows.Rows)
				{
					DataTable stock;
					result += Read("SELECT QTYONHAND, AVGCOST FROM INVENTORY.PRTSTK WHERE STKKEY = @p0 AND PRTKEY = @p1", out stock, Converter.CastToInt(row["StkKey"]), part.Kit.PartKey);
					double quantity = Converter.CastToDouble(row["AvailableQty"]);
					if (stock == null || stock.Rows.Count == 0 || Converter.CastToDouble(stock.Rows[0]["QTYONHAND"]) < quantity)
					{
						return new Result(997, ResultSeverity.Error, "Not enough parts " + part.Kit.PartNumber + " at location " + row["StockLocation"] + " to assemble.");
					}
					chosen += quantity;
					cost += (decimal)(quantity * Converter.CastToDouble(stock.Rows[0]["AVGCOST"]));
				}
				if (chosen != Quantity * part.Quantity || chosen != Converter.CastToDouble(kitPartQuantities[part.Kit.PartNumber]))
				{
					return new Result(1078999, ResultSeverity.Error, "The quantities chosen of kit part " + part.Kit.PartNumber + " are not the quantity required.");
				}
				result = CheckTrackedParts(part.Kit, tracked[part.Kit.PartNumber] as object[,], chosen, chosen);
				if (!result.IsSuccess)
				{
					return result;
				}
			}

			result = BeginTransaction("AddAssemble");
			TransType = "ASS";
			Part = kit.Part;
			StockArea = kit.StockArea;
			UnitCost = cost / (decimal)Quantity;
			Stamp();
			result += Add();
			result += Receive(kit.StockInformationKey, Quantity, UnitCost);
			if (tracked[kit.Part.PartNumber] != null && result.IsSuccess)
			{
				result += TrackLots(kit, (object[,])tracked[kit.Part.PartNumber], TransactionNumber, 1, 1);
			}
			foreach (IKitPart part in parts)
			{
				foreach (DataRow row in ((DataTable)kitStockInformation[part.Kit.PartNumber]).Rows)
				{
					double quantity = Converter.CastToDouble(row["AvailableQty"]);
					if (quantity == 0)
					{
						continue;
					}
					result += Execute("UPDATE INVENTORY.PRTSTK SET QTYONHAND = QTYONHAND - @p0 WHERE STKKEY = @p1", quantity, Converter.CastToInt(row["StkKey"]));
					result += AddPartRow(TransType, part.Kit.PartKey, Converter.CastToInt(row["StkKey"]), quantity, TransactionNumber);
					result += tracked[part.Kit.PartNumber] == null ? AddUntrackedLotRow(TransactionNumber, Converter.CastToInt(row["StkKey"]), -quantity) : Result.Success;
				}
				if (tracked[part.Kit.PartNumber] != null && result.IsSuccess)
				{
					result += TrackLots(FirstBucket(kitStockInformation, part), (object[,])tracked[part.Kit.PartNumber], TransactionNumber, -1, -1);
				}
			}
			return result + (result.IsSuccess ? CommitTransaction("AddAssemble") : RollBackTransaction("AddAssemble"));
		}
	}
}
