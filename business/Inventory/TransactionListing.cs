using System;
using Welririx.Core.Business;

namespace Welririx.Inventory
{
	/// <summary>Any transaction of PRTTRNV, to read and list (the direct shipment lookup): its number, type, part, stock area, quantity and cost.</summary>
	[Table("PRTTRNV", "TRNNO")]
	public class TransactionListing : Component, ITransactionListing
	{
		[Column("TRNNO")] public int TransactionNumber { get { return Get<int>(); } set { Set(value); } }
		[Column("TRNTYPE")] public string TransactionType { get { return Get<string>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("STKAREAKEY")] public IStockArea StockArea { get { return Nav<IStockArea>(); } set { Set(value); } }
		[Column("TRNQTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
		[Column("UNITCST")] public decimal UnitCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("TRNDATE")] public DateTime TransactionDateTime { get { return Get<DateTime>(); } set { Set(value); } }
		[Column("ADDEDBY")] public string AddedBy { get { return Get<string>(); } set { Set(value); } }
		[Column("ADDEDDT")] public DateTime AddedDateTime { get { return Get<DateTime>(); } set { Set(value); } }
	}
}
