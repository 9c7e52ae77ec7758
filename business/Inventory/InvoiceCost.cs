using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;
using static Welririx.Inventory.InventoryTransaction;

namespace Welririx.Inventory
{
	/// <summary>
	/// A vendor's invoice (PRTINV) over receipts of that vendor that came in without a unit cost (PRTINVRCT): each linked receipt's invoiced quantity
	/// and unit cost, the invoice's additional cost (freight ...) spread over them by their share of value, and the receipts' stock average cost
	/// adjusted by what the invoice says they cost once it is distributed.
	/// </summary>
	[Table("PRTINV", "INVKEY")]
	public class InvoiceCost : Component, IInvoiceCost
	{
		[Column("INVKEY")] public int InvoiceKey { get { return Get<int>(); } set { Set(value); } }
		[Column("INVNO", ID = true)] public string InvoiceNumber { get { return Get<string>(); } set { Set(value); } }
		[Column("VNDKEY", ID = true)] public IVendor Vendor { get { return Nav<IVendor>(); } set { Set(value); } }
		[Column("INVRECDDT")] public DateTime InvoiceReceivedDate { get { return Get<DateTime>(); } set { Set(value); } }
		[Column("DISTRIBUTED")] public bool IsDistributed { get { return Get<bool>(); } set { Set(value); } }
		[Column("ADDCST")] public decimal AdditionalCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("COMMENTS")] public string Comments { get { return Get<string>(); } set { Set(value); } }

		public IInvoiceReceiptCollection InvoiceReceipt { get { return Nav<IInvoiceReceiptCollection>(); } }

		/// <summary>The invoice and its receipts.</summary>
		public override Result LoadByKey()
		{
			Result result = base.LoadByKey();
			InvoiceReceiptCollection receipts = (InvoiceReceiptCollection)InvoiceReceipt;
			// Set after base.LoadByKey so the loaded key is used. The results are combined with +,
			// so the receipts load even when the invoice load failed.
			receipts.InvoiceKey = InvoiceKey;
			return result + receipts.Load();
		}

		/// <summary>
		/// Adds the invoice with its receipts (ProcessCollectionsRecursively): fails without a known vendor, 1498999 when the vendor has an invoice
		/// of that number, 1498996 when a receipt is another vendor's.
		/// </summary>
		public override Result Add()
		{
			// A blank vendor code gives NoDataFound without a lookup.
			Result result = Vendor.Code.Trim().Length > 0 ? Vendor.LoadByID() : Result.NoDataFound;
			if (!result.IsSuccess || result.IsNoDataFound)
			{
				return new Result(2145999, ResultSeverity.Error, "A vendor is required.");
			}
			DataTable rows;
			result = Read("SELECT COUNT(*) FROM INVENTORY.PRTINV WHERE INVNO = @p0 AND VNDKEY = @p1", out rows, InvoiceNumber, Vendor.VendorKey);
			if (result.IsSuccess && Converter.CastToInt(rows.Rows[0][0]) > 0)
			{
				return new Result(1498999, ResultSeverity.Error, "The vendor has an invoice of this number.");
			}
			foreach (InvoiceReceipt receipt in InvoiceReceipt)
			{
				// A receipt without a PRTTRNV row passes this check.
				result = Read("SELECT VNDKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = @p0", out rows, receipt.TransactionNumber.TransactionNumber);
				if (result.IsSuccess && rows.Rows.Count > 0 && Converter.CastToInt(rows.Rows[0][0]) != Vendor.VendorKey)
				{
					return new Result(1498996, ResultSeverity.Error, "A receipt is not of the invoice's vendor.");
				}
				// Each receipt is linked to this invoice before base.Add, so the recursive add
				// writes its INVKEY.
				receipt.InvoiceKey = this;
			}
			// A date at or before the default counts as unset and gets the server date.
			if (InvoiceReceivedDate <= NullDefault.DateTimeDefault)
			{
				InvoiceReceivedDate = ServerApplication.GetDateNow();
			}
			return base.Add();
		}

		/// <summary>Saves the additional cost given and spreads it over the receipts by their share of the invoiced value (quantity x unit cost).</summary>
		public Result CalculateInvoiceCosts()
		{
			// Saved so that LoadInvoiceCosts reads the same ADDCST that is spread here.
			Result result = Execute("UPDATE INVENTORY.PRTINV SET ADDCST = @p0 WHERE INVKEY = @p1", AdditionalCost, InvoiceKey);
			// Each receipt gets additional × its value ÷ the total value, rounded to 4 places.
			// With 30 spread over receipts worth 20 and 40, they get 10 and 20. When the total
			// value is 0, HAVING returns no row and ISNULL gives 0, so there is no division by
			// zero.
			return result + Execute("UPDATE INVENTORY.PRTINVRCT SET ADJADDCST = ISNULL((SELECT ROUND(@p0 * PRTINVRCT.QTY * PRTINVRCT.UNITCST / SUM(R.QTY * R.UNITCST), 4)"
				+ " FROM INVENTORY.PRTINVRCT R WHERE R.INVKEY = @p1 HAVING SUM(R.QTY * R.UNITCST) > 0), 0) WHERE INVKEY = @p1", AdditionalCost, InvoiceKey);
		}

		/// <summary>Unit cost of the receipts (quantity x unit cost), the additional cost, what the invoice comes to (both), and what the receipts carry (their value and share).</summary>
		public Result LoadInvoiceCosts(ref decimal totalUnitCost, ref decimal totalAdditionalCost, ref decimal totalInvoiceCost, ref decimal totalCost)
		{
			DataTable rows;
			// The LEFT JOIN still returns a row for an invoice with no receipts, with zero sums.
			// The third sum equals unit total plus ADDCST only once CalculateInvoiceCosts has
			// spread the current ADDCST.
			Result result = Read("SELECT ISNULL(SUM(R.QTY * R.UNITCST), 0), I.ADDCST, ISNULL(SUM(R.QTY * R.UNITCST + R.ADJADDCST), 0) FROM INVENTORY.PRTINV I"
				+ " LEFT JOIN INVENTORY.PRTINVRCT R ON R.INVKEY = I.INVKEY WHERE I.INVKEY = @p0 GROUP BY I.INVKEY, I.ADDCST", out rows, InvoiceKey);
			if (result.IsSuccess && rows.Rows.Count > 0)
			{
				// + 0.00m: shown with two decimals
				totalUnitCost = Math.Round(Convert.ToDecimal(rows.Rows[0][0]), 2) + 0.00m;
				totalAdditionalCost = Math.Round(Convert.ToDecimal(rows.Rows[0][1]), 2) + 0.00m;
				totalInvoiceCost = totalUnitCost + totalAdditionalCost;
				totalCost = Math.Round(Convert.ToDecimal(rows.Rows[0][2]), 2) + 0.00m;
			}
			return result;
		}

		/// <summary>
		/// Gives each receipt its invoiced unit cost and raises its bucket's average cost by what the receipt cost beyond what it was received at
		/// (quantity x unit cost + its share of the additional cost), and marks the invoice distributed. 1498996 when a receipt is another vendor's;
		/// unless proceed, 1498998 when a receipt has no unit cost or the receipts don't carry the whole invoice (additional cost not calculated).
		/// </summary>
		public Result DistributeInvoiceCost(bool proceed)
		{
			DataTable rows;
			Result result = Read("SELECT COUNT(*) FROM INVENTORY.PRTINVRCT R JOIN INVENTORY.PRTTRNV T ON T.TRNNO = R.TRNNO WHERE R.INVKEY = @p0 AND T.VNDKEY <> @p1",
				out rows, InvoiceKey, Vendor.VendorKey);
			if (result.IsSuccess && Converter.CastToInt(rows.Rows[0][0]) > 0)
			{
				return new Result(1498996, ResultSeverity.Error, "A receipt is not of the invoice's vendor.");
			}
			decimal unit = 0, additional = 0, invoice = 0, total = 0;
			result = LoadInvoiceCosts(ref unit, ref additional, ref invoice, ref total);
			// The count is read into rows, replacing the vendor count that rows held before.
			result += Read("SELECT COUNT(*) FROM INVENTORY.PRTINVRCT WHERE INVKEY = @p0 AND UNITCST <= 0", out rows, InvoiceKey);
			// Passing proceed skips both checks.
			if (!proceed && result.IsSuccess && (total != invoice || Converter.CastToInt(rows.Rows[0][0]) > 0))
			{
				return new Result(1498998, ResultSeverity.Error, "Check the costs.");
			}
			// The checks run before the transaction. The three updates below commit or roll back
			// together.
			result = BeginTransaction("DistributeInvoiceCost");
			// Must run before the PRTTRNV update, because T.UNITCST here has to be the received
			// cost. Per bucket, (invoiced value + share − received value) ÷ QTYONHAND is added to
			// the average. For example, 10 received at 0 and invoiced at 5 with a share of 20
			// makes a difference of 70; across 14 on hand that adds 5. Buckets with nothing on
			// hand are skipped.
			result += Execute("UPDATE INVENTORY.PRTSTK SET AVGCOST = ROUND(AVGCOST + ISNULL((SELECT SUM(R.QTY * R.UNITCST + R.ADJADDCST - T.TRNQTY * T.UNITCST)"
				+ " FROM INVENTORY.PRTINVRCT R JOIN INVENTORY.PRTTRNV T ON T.TRNNO = R.TRNNO WHERE R.INVKEY = @p0 AND T.STKKEY = PRTSTK.STKKEY), 0) / QTYONHAND, 4)"
				+ " WHERE QTYONHAND > 0 AND STKKEY IN (SELECT T.STKKEY FROM INVENTORY.PRTINVRCT R JOIN INVENTORY.PRTTRNV T ON T.TRNNO = R.TRNNO WHERE R.INVKEY = @p0)", InvoiceKey);
			result += Execute("UPDATE INVENTORY.PRTTRNV SET UNITCST = (SELECT R.UNITCST FROM INVENTORY.PRTINVRCT R WHERE R.INVKEY = @p0 AND R.TRNNO = PRTTRNV.TRNNO)"
				+ " WHERE TRNNO IN (SELECT TRNNO FROM INVENTORY.PRTINVRCT WHERE INVKEY = @p0)", InvoiceKey);
			result += Execute("UPDATE INVENTORY.PRTINV SET DISTRIBUTED = 1 WHERE INVKEY = @p0", InvoiceKey);
			if (!result.IsSuccess)
			{
				RollBackTransaction("DistributeInvoiceCost");
				return result;
			}
			// The in-memory flag is set only after every update has succeeded.
			IsDistributed = true;
			return CommitTransaction("DistributeInvoiceCost");
		}
	}

	/// <summary>A receipt linked to an invoice, with the quantity and unit cost the invoice gives it and its share of the additional cost.</summary>
	[Table("PRTINVRCT", "INVRCTKEY")]
	public class InvoiceReceipt : Component, IInvoiceReceipt
	{
		[Column("INVRCTKEY")] public int InvoiceReceiptKey { get { return Get<int>(); } set { Set(value); } }
		[Column("INVKEY")] public IInvoiceCost InvoiceKey { get { return Nav<IInvoiceCost>(); } set { Set(value); } }
		[Column("TRNNO")] public IReceiptTransaction TransactionNumber { get { return Nav<IReceiptTransaction>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("QTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
		[Column("UNITCST")] public decimal UnitCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("PACKSLIP")] public string PackingSlipNumber { get { return Get<string>(); } set { Set(value); } }
		[Column("ADJADDCST")] public decimal AdjustedAdditionalCost { get { return Get<decimal>(); } set { Set(value); } }

		/// <summary>Links the receipt: it is then used on an invoice.</summary>
		public override Result Add()
		{
			// Both statements run. USEDONINV 'Y' marks the receipt as linked.
			return base.Add() + Execute("UPDATE INVENTORY.PRTTRNV SET USEDONINV = 'Y' WHERE TRNNO = @p0", TransactionNumber.TransactionNumber);
		}

		/// <summary>Unlinks the receipt: it may go on another invoice.</summary>
		public Result Delete()
		{
			return Execute("DELETE FROM INVENTORY.PRTINVRCT WHERE INVRCTKEY = @p0", InvoiceReceiptKey)
				+ Execute("UPDATE INVENTORY.PRTTRNV SET USEDONINV = 'N' WHERE TRNNO = @p0", TransactionNumber.TransactionNumber);
		}
	}

	public class InvoiceReceiptCollection : ComponentCollection<InvoiceReceipt>, IInvoiceReceiptCollection
	{
		public int InvoiceKey { get; set; }

		public Result Add(IInvoiceReceipt invoiceReceipt)
		{
			return base.Add(invoiceReceipt);
		}

		public Result Remove(IInvoiceReceipt invoiceReceipt)
		{
			return base.Remove(invoiceReceipt);
		}
	}
}
