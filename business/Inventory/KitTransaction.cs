using System.Collections;
using System.Data;
using Welririx.Core;

namespace Welririx.Inventory
{
	/// <summary>What assembly (ASS) and disassembly (DIS) share: the kit's bucket and parts, the serial numbers and lots given, the part rows they write.</summary>
	public abstract class KitTransaction : InventoryTransaction
	{
		/// <summary>Serial numbers and lots of the kit and its parts, by part number (rows as TrackedParts).</summary>
		protected Hashtable TrackedKitParts { get { return Get<Hashtable>(); } set { Set(value); } }

		/// <summary>
		/// The kit's bucket (StockInformation) loaded and its parts (PRTSUB): 67890 when the part is not stored at the location, 999 when it is not a kit,
		/// 998 for a quantity not above zero.
		/// </summary>
		protected Result LoadKit(out IKitPartCollection parts)
		{
			IStockInformation kit = StockInformation;
			Result result = kit.LoadByKey();
			parts = kit.Part.KitParts;
			// Parts are read before any check, so the out value is set on every path. A key of 1
			// or below counts as no bucket.
			if (!result.IsSuccess || kit.StockInformationKey <= 1)
			{
				return new Result(67890, ResultSeverity.Error, "This part is not stored in this location.");
			}
			if (parts.Count == 0)
			{
				return new Result(999, ResultSeverity.Error, "This part is not a kit.");
			}
			return Quantity <= 0 ? new Result(998, ResultSeverity.Error, "The quantity of kits must be greater than zero.") : result;
		}

		/// <summary>The first bucket given for a kit part (the one its tracking popup showed), loaded.</summary>
		protected static IStockInformation FirstBucket(Hashtable kitStockInformation, IKitPart part)
		{
			// Expects a table with at least one row under the part's number.
			StockInformation bucket = new StockInformation { StockInformationKey = Converter.CastToInt(((DataTable)kitStockInformation[part.Kit.PartNumber]).Rows[0]["StkKey"]) };
			bucket.LoadByKey();
			return bucket;
		}

		/// <summary>Adds quantity to a bucket at unitCost: its average cost becomes that of the parts on hand and those added.</summary>
		protected static Result Receive(int stockInformationKey, double quantity, decimal unitCost)
		{
			// Both SET expressions read the row's values from before the update. For example, 10
			// on hand at 4 plus 5 at 7 gives (40 + 35) ÷ 15 = 5. When the new total is not above
			// zero, or on hand was negative, the cost becomes unitCost.
			return Execute("UPDATE INVENTORY.PRTSTK SET AVGCOST = CASE WHEN QTYONHAND + @p0 > 0 AND QTYONHAND >= 0 THEN (QTYONHAND * AVGCOST + @p0 * @p1) / (QTYONHAND + @p0)"
				+ " ELSE @p1 END, QTYONHAND = QTYONHAND + @p0 WHERE STKKEY = @p2", quantity, unitCost, stockInformationKey);
		}

		/// <summary>A transaction row of a kit part moved by kit transaction kitTransactionNumber, at the bucket's average cost.</summary>
		protected static Result AddPartRow(string transType, int partKey, int stockInformationKey, double quantity, int kitTransactionNumber)
		{
			// The new TRNNO is the highest plus one, or 2 on an empty table. Date and employee are
			// copied from the kit transaction, and REFTRNNO points to it. Nothing is inserted if
			// either the bucket or the kit row is missing.
			return Execute("INSERT INTO INVENTORY.PRTTRNV (TRNNO, TRNTYPE, PRTKEY, STKAREAKEY, STKKEY, STKLOCKEY, TRNQTY, UNITCST, TRNDATE, EMPKEY, REFTRNNO)"
				+ " SELECT (SELECT ISNULL(MAX(TRNNO), 1) + 1 FROM INVENTORY.PRTTRNV), @p0, @p1, S.STKAREAKEY, S.STKKEY, S.STKLOCKEY, @p2, S.AVGCOST, K.TRNDATE, K.EMPKEY, K.TRNNO"
				+ " FROM INVENTORY.PRTSTK S, INVENTORY.PRTTRNV K WHERE S.STKKEY = @p3 AND K.TRNNO = @p4", transType, partKey, quantity, stockInformationKey, kitTransactionNumber);
		}

		/// <summary>The lot row (lot 1, none) of untracked parts of a bucket moved by kit transaction kitTransactionNumber: the parts its viewer lists.</summary>
		protected static Result AddUntrackedLotRow(int kitTransactionNumber, int stockInformationKey, double quantity)
		{
			// The new key is the highest plus one. Lot key 1 stands for untracked parts.
			return Execute("INSERT INTO INVENTORY.PRTLTTN (LTTNKEY, TRNNO, STKKEY, STKLOTKEY, QTY) SELECT ISNULL(MAX(LTTNKEY), 1) + 1, @p0, @p1, 1, @p2 FROM INVENTORY.PRTLTTN",
				kitTransactionNumber, stockInformationKey, quantity);
		}
	}
}
