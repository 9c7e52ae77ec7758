using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.Inventory
{
	/// <summary>A vendor invoice whose costs are distributed over the receipts linked to it.</summary>
	public interface IInvoiceCost : IComponent
	{
		int InvoiceKey { get; set; }
		string InvoiceNumber { get; }
		IVendor Vendor { get; }
		bool IsDistributed { get; }
		IInvoiceReceiptCollection InvoiceReceipt { get; }
		Result Load();
		Result CalculateInvoiceCosts();
		Result DistributeInvoiceCost(bool proceed);
		Result LoadInvoiceCosts(ref decimal totalUnitCost, ref decimal totalAdditionalCost, ref decimal totalInvoiceCost, ref decimal totalCost);
	}

	/// <summary>Link of one receipt transaction to an invoice.</summary>
	public interface IInvoiceReceipt : IComponent
	{
		int InvoiceReceiptKey { get; set; }
		IInvoiceCost InvoiceKey { get; }
		IReceiptTransaction TransactionNumber { get; }
		IPartCatalog Part { get; }
		double Quantity { get; set; }
		string PackingSlipNumber { get; set; }
		decimal AdjustedAdditionalCost { get; }
		Result Delete();
	}

	/// <summary>The receipts linked to an invoice.</summary>
	public interface IInvoiceReceiptCollection : IComponentCollection, IEnumerable
	{
		Result Add(IInvoiceReceipt invoiceReceipt);
		Result Remove(IInvoiceReceipt invoiceReceipt);
	}
}
