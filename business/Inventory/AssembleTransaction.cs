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
	public class AssembleTransaction : InventoryTransaction, IAssembleTransaction
	{
		/// <summary>Serial numbers and lots of the kit and its parts, by part number (rows as TrackedParts).</summary>
		Hashtable TrackedKitParts { get { return Get<Hashtable>(); } set { Set(value); } }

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
			Result result = kit.LoadByKey();
			if (!result.IsSuccess || kit.StockInformationKey <= 1)
			{
				return new Result(67890, ResultSeverity.Error, "This part is not stored in this location.");
			}
			IKitPartCollection parts = kit.Part.KitParts;
			if (parts.Count == 0)
			{
				return new Result(999, ResultSeverity.Error, "This part is not a kit.");
			}
			if (Quantity <= 0)
			{
				return new Result(998, ResultSeverity.Error, "The quantity to assemble must be greater than zero.");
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

		/// <summary>The first bucket given for a kit part (the one its tracking popup showed), loaded.</summary>
		internal static IStockInformation FirstBucket(Hashtable kitStockInformation, IKitPart part)
		{
			StockInformation bucket = new StockInformation { StockInformationKey = Converter.CastToInt(((DataTable)kitStockInformation[part.Kit.PartNumber]).Rows[0]["StkKey"]) };
			bucket.LoadByKey();
			return bucket;
		}

		/// <summary>Adds quantity to a bucket at unitCost: its average cost becomes that of the parts on hand and those added.</summary>
		internal static Result Receive(int stockInformationKey, double quantity, decimal unitCost)
		{
			return Execute("UPDATE INVENTORY.PRTSTK SET AVGCOST = CASE WHEN QTYONHAND + @p0 > 0 AND QTYONHAND >= 0 THEN (QTYONHAND * AVGCOST + @p0 * @p1) / (QTYONHAND + @p0)"
				+ " ELSE @p1 END, QTYONHAND = QTYONHAND + @p0 WHERE STKKEY = @p2", quantity, unitCost, stockInformationKey);
		}

		/// <summary>A transaction row of a kit part moved by kit transaction kitTransactionNumber, at the bucket's average cost.</summary>
		internal static Result AddPartRow(string transType, int partKey, int stockInformationKey, double quantity, int kitTransactionNumber)
		{
			return Execute("INSERT INTO INVENTORY.PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, STKLOCKEY, TRNQTY, UNITCST, TRNDATE, EMPKEY, REFTRNNO)"
				+ " SELECT (SELECT IFNULL(MAX(TRNNO), 1) + 1 FROM INVENTORY.PRTTRNV), @p0, @p1, S.STKAREAKEY, S.STKKEY, S.STKLOCKEY, @p2, S.AVGCOST, K.TRNDATE, K.EMPKEY, K.TRNNO"
				+ " FROM INVENTORY.PRTSTK S, INVENTORY.PRTTRNV K WHERE S.STKKEY = @p3 AND K.TRNNO = @p4", transType, partKey, quantity, stockInformationKey, kitTransactionNumber);
		}

		/// <summary>The lot row (lot 1, none) of untracked parts of a bucket moved by kit transaction kitTransactionNumber: the parts its viewer lists.</summary>
		internal static Result AddUntrackedLotRow(int kitTransactionNumber, int stockInformationKey, double quantity)
		{
			return Execute("INSERT INTO INVENTORY.PRTLTTN (LTTNKEY, TRNNO, STKKEY, STKLOTKEY, QTY) SELECT IFNULL(MAX(LTTNKEY), 1) + 1, @p0, @p1, 1, @p2 FROM INVENTORY.PRTLTTN",
				kitTransactionNumber, stockInformationKey, quantity);
		}
	}
}
