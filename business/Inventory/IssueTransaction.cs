using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.CRM;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Resources;
using Welririx.WorkManagement;

namespace Welririx.Inventory
{
	/// <summary>
	/// An issue of parts from a stock bucket (ISS), or the issue half of a direct shipment (DIR): one PRTTRNV row.
	/// Quantity is in units of issue; the bucket gives Quantity x QuantityPerUOI parts (stock units); UnitCost is the cost of one unit of issue.
	/// </summary>
	public class IssueTransaction : InventoryTransaction, IIssueTransaction
	{
		[Column("QTYRET")] double QuantityReturned { get { return Get<double>(); } set { Set(value); } }
		[Column("RECVDBY")] public string ReceivedBy { get { return Get<string>(); } set { Set(value); } }
		[Column("TRNLOC")] public string TransactionLocation { get { return Get<string>(); } set { Set(value); } }
		[Column("WONO")] public IWorkOrder WorkOrder { get { return Nav<IWorkOrder>(); } set { Set(value); } }
		[Column("GPKEY")] public IGroupProject GroupProject { get { return Nav<IGroupProject>(); } set { Set(value); } }
		[Column("SRNO")] public IServiceRequest ServiceRequestNumber { get { return Nav<IServiceRequest>(); } set { Set(value); } }
		[Column("REQLNKEY")] public ILineItemSingle RequisitionLineItem { get { return Nav<ILineItemSingle>(); } set { Set(value); } }
		[Column("UOIKEY")] public IUnitOfMeasure UnitOfIssue { get { return Nav<IUnitOfMeasure>(); } set { Set(value); } }
		[Column("RSVTRNNO")] public IPartReserveTransaction ReservedTransactionNumber { get { return Nav<IPartReserveTransaction>(); } set { Set(value); } }
		[Column("RECTRNNO")] public IReceiptTransaction ReceiptTransactionNumber { get { return Nav<IReceiptTransaction>(); } set { Set(value); } }

		/// <summary>Quantity issued net of returns (none for the rows of other types, so searches over it find issues only).</summary>
		[Column("CASE WHEN {0}.TRNTYPE IN ('ISS', 'DIR') THEN {0}.TRNQTY - {0}.QTYRET ELSE 0 END")]
		public double ActualIssueQuantity
		{
			get { return TransType == "ISS" || TransType == "DIR" ? Quantity - QuantityReturned : 0; }
		}

		/// <summary>Quantity x the bucket's parts per unit of issue (1 when it gives none): the parts the issue takes, as the issue page shows them.</summary>
		public double PartsIssued { get { return Quantity * (StockInformation.QuantityPerUOI > 0 ? StockInformation.QuantityPerUOI : 1); } }

		/// <summary>
		/// Issues Quantity from StockInformation (loaded by the caller) to the work order, group project, service request and requisition line set.
		/// Unless quantitySpecified, fails when the bucket can't give it from its available (unreserved) parts: 67895 when the parts on hand
		/// would do, 67893 when none are available, else 67891; quantityAvailable is then the parts available.
		/// Against a reservation (ReservedTransactionNumber) the parts come first from what it holds: 67889 when it is of another bucket;
		/// unless quantitySpecified, more than it holds fails with 67896 when the available parts make up the rest, else 67897
		/// (quantityAvailable is then the parts it holds).
		/// </summary>
		public Result AddIssue(ref double quantityAvailable, bool quantitySpecified)
		{
			IStockInformation stock = StockInformation;
			Result result = LoadStock();
			quantityAvailable = stock.QuantityAvailable;
			double parts = PartsIssued;
			if (!result.IsSuccess)
			{
				return result;
			}
			if (Quantity <= 0)
			{
				return new Result(1078999, ResultSeverity.Error, "The quantity to issue must be greater than zero.");
			}
			PartReserveTransaction reserve = (PartReserveTransaction)ReservedTransactionNumber;
			double reserved = 0;
			if (reserve.TransactionNumber > 1)
			{
				result = reserve.LoadByKey();
				if (!result.IsSuccess || reserve.StockInformation.StockInformationKey != stock.StockInformationKey)
				{
					return new Result(67889, ResultSeverity.Error, "The issue must be made from the location of the reservation.");
				}
				reserved = (reserve.Quantity - reserve.QuantityIssued - reserve.QuantityReturned) * parts / Quantity;
				if (!quantitySpecified && parts > reserved)
				{
					double available = quantityAvailable;
					quantityAvailable = reserved;
					return new Result(parts <= reserved + available ? 67896 : 67897, ResultSeverity.Error, "The reservation holds " + reserved + " parts.");
				}
			}
			else if (!quantitySpecified && parts > quantityAvailable)
			{
				if (parts <= stock.QuantityOnHand)
				{
					return new Result(67895, ResultSeverity.Error, "Part of the quantity on hand is reserved.");
				}
				return quantityAvailable > 0 ? new Result(67891, ResultSeverity.Error, "Only " + quantityAvailable + " parts are available.")
					: new Result(67893, ResultSeverity.Error, "No parts are available.");
			}
			ILineItemSingle line = RequisitionLineItem;
			if (line.LineItemSingleKey > 1 && line.Requisition.RequisitionKey <= 1)
			{
				// a line given by its key alone (a requisition filled from the Materials Manager)
				result += line.Load();
			}
			bool forRequisition = line.Requisition.RequisitionKey > 1 && line.LineItemSingleKey > 1;
			if (forRequisition && line.QuantityIssued + Quantity > line.Quantity)
			{
				return new Result(67898, ResultSeverity.Error, (line.Quantity - line.QuantityIssued).ToString());
			}
			result = CheckTrackedParts(stock.Part, TrackedParts, parts, UntrackedParts(stock.StockInformationKey));
			if (!result.IsSuccess)
			{
				return result;
			}

			result = BeginTransaction("AddIssue");
			TransType = "ISS";
			Part = stock.Part;
			StockArea = stock.StockArea;
			UnitOfIssue = stock.IssueUnitOfMeasure;
			UnitCost = stock.AverageCost * (decimal)(parts / Quantity);
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET QTYONHAND = QTYONHAND - @p0 WHERE STKKEY = @p1", parts, stock.StockInformationKey);
			if (reserved > 0)
			{
				double fromReserve = Math.Min(parts, reserved);
				result += Execute("UPDATE INVENTORY.PRTSTK SET QTYRSV = QTYRSV - @p0 WHERE STKKEY = @p1", fromReserve, stock.StockInformationKey);
				result += Execute("UPDATE INVENTORY.PRTTRNV SET QTYISS = QTYISS + @p0 WHERE TRNNO = @p1", fromReserve * Quantity / parts, reserve.TransactionNumber);
			}
			if (forRequisition)
			{
				result += Execute("UPDATE INVENTORY.REQLN SET STATUS = CASE WHEN QTYISS + @p0 >= QTY THEN 'I' ELSE STATUS END, QTYISS = QTYISS + @p0 WHERE REQLNKEY = @p1",
					Quantity, line.LineItemSingleKey);
			}
			if (TrackedParts != null && result.IsSuccess)
			{
				result += TrackLots(stock, TrackedParts, TransactionNumber, -1, -1);
			}
			return result + (result.IsSuccess ? CommitTransaction("AddIssue") : RollBackTransaction("AddIssue"));
		}

		/// <summary>
		/// The issue half of a direct shipment (received and issued at once: no stock moves): the receipt's DIR row receiptTransactionNumber is
		/// completed with the work order, group project or service request the parts went to, its quantity and unit cost now in parts, so the
		/// shipment is one transaction that its returns (RFD) and material cost rows name. A requisition line counts the parts shipped; one given
		/// by its key alone (the Materials Manager's direct shipment of a line) charges its requisition's work order, group project or service request.
		/// </summary>
		public Result AddDirectShipment(int receiptTransactionNumber)
		{
			Result result = Result.Success;
			ILineItemSingle line = RequisitionLineItem;
			if (line.LineItemSingleKey > 1 && line.Requisition.RequisitionKey <= 1)
			{
				result += line.Load();
				if (WorkOrder.WorkOrderNumber <= 1 && GroupProject.GroupProjectKey <= 1 && ServiceRequestNumber.ServiceRequestNumber <= 1)
				{
					WorkOrder = line.Requisition.WorkOrder;
					GroupProject = line.Requisition.GroupProject;
					ServiceRequestNumber = line.Requisition.ServiceRequest;
				}
			}
			TransactionNumber = receiptTransactionNumber;
			TransType = "DIR";
			Set(receiptTransactionNumber, "ReceiptTransactionNumber");
			Stamp();
			result += Update();
			if (line.LineItemSingleKey > 1 && result.IsSuccess)
			{
				result += Execute("UPDATE INVENTORY.REQLN SET STATUS = CASE WHEN QTYISS + @p0 >= QTY THEN 'I' ELSE STATUS END, QTYISS = QTYISS + @p0 WHERE REQLNKEY = @p1",
					Quantity, line.LineItemSingleKey);
			}
			return result;
		}

		/// <summary>Names the serial numbers or lots of parts that issue transactionNumber took untracked: a lot row each (1254898 when more than those).</summary>
		public Result ConvertToTrackedParts(int transactionNumber, int stockInformationKey, object[,] trackedParts)
		{
			StockInformation stock = new StockInformation { StockInformationKey = stockInformationKey };
			Result result = stock.LoadByKey();
			return result.IsSuccess ? ConvertTrackedParts(stock, transactionNumber, trackedParts, GetUntrackedPartsForIssue(transactionNumber), -1) : result;
		}

		/// <summary>Parts issued by transactionNumber (net of returns) that have no lot row.</summary>
		public double GetUntrackedPartsForIssue(int transactionNumber)
		{
			DataTable rows;
			Read("SELECT (T.TRNQTY - T.QTYRET) * (CASE WHEN S.QTYPERUOI > 0 THEN S.QTYPERUOI ELSE 1 END)"
				+ " + ISNULL((SELECT SUM(L.QTY + ISNULL(L.QTYRETURN, 0)) FROM INVENTORY.PRTLTTN L WHERE L.TRNNO = T.TRNNO), 0) FROM INVENTORY.PRTTRNV T"
				+ " JOIN INVENTORY.PRTSTK S ON S.STKKEY = T.STKKEY WHERE T.TRNNO = @p0", out rows, transactionNumber);
			return rows == null || rows.Rows.Count == 0 ? 0 : Converter.CastToDouble(rows.Rows[0][0]);
		}
	}

	/// <summary>Transactions of PRTTRNV as issues, filtered by stock bucket and work order, group project or service request (or by where terms).</summary>
	public class IssueTransactionCollection : ComponentCollection<IssueTransaction>, IIssueTransactionCollection
	{
		public int StockInformation { get; set; }
		public int WorkOrder { get; set; }
		public int GroupProject { get; set; }
		public int ServiceRequestNumber { get; set; }
	}
}
