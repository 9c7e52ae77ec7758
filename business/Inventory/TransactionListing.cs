/*
 * Maps one PRTTRNV row, keyed by TRNNO, whatever its type code. Plain columns are read and written
 * through Get and Set, and key columns through Nav, which returns the related part, stock area,
 * stock bucket or employee component. ITransactionListing exposes only the number, type, unit cost
 * and added-by fields, so the other columns can be reached only through this class.
 */
using System;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.Inventory
{
	/// <summary>Any transaction row of PRTTRNV read by number, whatever its type: what the transaction viewer needs to pick the type's view.</summary>
	[Table("PRTTRNV", "TRNNO")]
	public class TransactionListing : Component, ITransactionListing
	{
		[Column("TRNNO")] public int TransactionNumber { get { return Get<int>(); } set { Set(value); } }
		/// <summary>
		/// Holds the type code, such as the TFR that TransferTransaction writes.
		/// </summary>
		[Column("TRNTYPE")] public string TransactionType { get { return Get<string>(); } set { Set(value); } }
		[Column("UNITCST")] public decimal UnitCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("ADDEDBY")] public string AddedBy { get { return Get<string>(); } set { Set(value); } }
		[Column("ADDEDDT")] public DateTime AddedDateTime { get { return Get<DateTime>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("STKAREAKEY")] public IStockArea StockArea { get { return Nav<IStockArea>(); } set { Set(value); } }
		[Column("STKKEY")] public IStockInformation StockInformation { get { return Nav<IStockInformation>(); } set { Set(value); } }
		/// <summary>
		/// TransferTransaction fills this column and the next one with the destination area and
		/// bucket of a transfer.
		/// </summary>
		[Column("DSTSTKAREAKEY")] public IStockArea DestinationStockArea { get { return Nav<IStockArea>(); } set { Set(value); } }
		[Column("DSTSTKKEY")] public IStockInformation DestinationStockInformation { get { return Nav<IStockInformation>(); } set { Set(value); } }
		/// <summary>
		/// For a transfer this is in units of issue, so the buckets moved Quantity times
		/// QuantityPerUOI parts.
		/// </summary>
		[Column("TRNQTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
		[Column("TRNDATE")] public DateTime TransactionDateTime { get { return Get<DateTime>(); } set { Set(value); } }
		[Column("EMPKEY")] public IEmployee TransactionBy { get { return Nav<IEmployee>(); } set { Set(value); } }
	}
}
