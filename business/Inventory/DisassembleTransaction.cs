using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Inventory
{
	/// <summary>
	/// Disassembly of Quantity kits (DIS) from StockInformation (the kit's bucket, loaded by the caller) into the kit's parts (PRTSUB):
	/// a DIS row for the kits, and a DIS row for each part bucket received into (REFTRNNO = the kits' transaction).
	/// </summary>
	public class DisassembleTransaction : KitTransaction, IDisassembleTransaction
	{
		public Result SetDisassembleTrackedParts(Hashtable trackedParts)
		{
			TrackedKitParts = trackedParts;
			return Result.Success;
		}

		/// <summary>
		/// Takes Quantity kits from the kit's bucket and receives each part into the buckets chosen (kitStockInformation: part number -> rows StkKey,
		/// QtySpecified, UnitCost) at the unit cost given. 999 when the part is not a kit, 998 for a quantity not above zero, 67893 when no kit is available,
		/// 67891 when fewer kits are available than Quantity or a part has no location, 1078999 when the quantities of a part are not those required
		/// (kitPartQuantities). A tracked kit's serial numbers or lots chosen leave its bucket's lots (1254994 without them, beyond the untracked kits);
		/// those entered for a tracked part go into the first bucket given for it (1254996 when not as many).
		/// </summary>
		public Result AddDisassemble(Hashtable kitStockInformation, Hashtable kitPartQuantities)
		{
			IStockInformation kit = StockInformation;
			IKitPartCollection parts;
			Result result = LoadKit(out parts);
			if (!result.IsSuccess)
			{
				return result;
			}
			if (kit.QuantityAvailable <= 0)
			{
				return new Result(67893, ResultSeverity.Error, "No kits are available.");
			}
			if (kit.QuantityAvailable < Quantity)
			{
				return new Result(67891, ResultSeverity.Error, "Only " + kit.QuantityAvailable + " kits are available.");
			}
			Hashtable tracked = TrackedKitParts ?? new Hashtable();
			result = CheckTrackedParts(kit.Part, tracked[kit.Part.PartNumber] as object[,], Quantity, UntrackedParts(kit.StockInformationKey));
			if (!result.IsSuccess)
			{
				return result;
			}
			foreach (IKitPart part in parts)
			{
				DataTable rows = kitStockInformation[part.Kit.PartNumber] as DataTable;
				if (rows == null || rows.Rows.Count == 0)
				{
					return new Result(67891, ResultSeverity.Error, "Kit part " + part.Kit.PartNumber + " has no location to receive it.");
				}
				double specified = 0;
				foreach (DataRow row in rows.Rows)
				{
					specified += Converter.CastToDouble(row["QtySpecified"]);
				}
				if (specified != Quantity * part.Quantity || specified != Converter.CastToDouble(kitPartQuantities[part.Kit.PartNumber]))
				{
					return new Result(1078999, ResultSeverity.Error, "The quantities given of kit part " + part.Kit.PartNumber + " are not the quantity required.");
				}
				result = CheckTrackedParts(part.Kit, tracked[part.Kit.PartNumber] as object[,], specified, specified);
				if (!result.IsSuccess)
				{
					return result;
				}
			}

			result = BeginTransaction("AddDisassemble");
			TransType = "DIS";
			Part = kit.Part;
			StockArea = kit.StockArea;
			UnitCost = kit.AverageCost;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET QTYONHAND = QTYONHAND - @p0 WHERE STKKEY = @p1", Quantity, kit.StockInformationKey);
			if (tracked[kit.Part.PartNumber] != null && result.IsSuccess)
			{
				result += TrackLots(kit, (object[,])tracked[kit.Part.PartNumber], TransactionNumber, -1, -1);
			}
			foreach (IKitPart part in parts)
			{
				foreach (DataRow row in ((DataTable)kitStockInformation[part.Kit.PartNumber]).Rows)
				{
					double quantity = Converter.CastToDouble(row["QtySpecified"]);
					if (quantity == 0)
					{
						continue;
					}
					int stockInformationKey = Converter.CastToInt(row["StkKey"]);
					result += Receive(stockInformationKey, quantity, (decimal)Converter.CastToDouble(row["UnitCost"]));
					result += AddPartRow(TransType, part.Kit.PartKey, stockInformationKey, quantity, TransactionNumber);
					result += tracked[part.Kit.PartNumber] == null ? AddUntrackedLotRow(TransactionNumber, stockInformationKey, quantity) : Result.Success;
				}
				if (tracked[part.Kit.PartNumber] != null && result.IsSuccess)
				{
					result += TrackLots(FirstBucket(kitStockInformation, part), (object[,])tracked[part.Kit.PartNumber], TransactionNumber, 1, 1);
				}
			}
			return result + (result.IsSuccess ? CommitTransaction("AddDisassemble") : RollBackTransaction("AddDisassemble"));
		}
	}
}
