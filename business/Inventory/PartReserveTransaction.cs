using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CRM;
using Welririx.Inventory.MaterialsManagement;
using Welririx.WorkManagement;

namespace Welririx.Inventory
{
	/// <summary>
	/// A reservation of parts of a stock bucket (RES) for a work order, group project, service request or requisition line: one PRTTRNV row.
	/// Quantity is in units of issue; the bucket's reserved parts (QTYRSV) rise by Quantity x QuantityPerUOI. Issues and returns from
	/// the reservation count on it (QuantityIssued, QuantityReturned).
	/// </summary>
	public class PartReserveTransaction : InventoryTransaction, IPartReserveTransaction
	{
		[Column("WONO")] public IWorkOrder WorkOrder { get { return Nav<IWorkOrder>(); } set { Set(value); } }
		[Column("GPKEY")] public IGroupProject GroupProject { get { return Nav<IGroupProject>(); } set { Set(value); } }
		[Column("SRNO")] public IServiceRequest ServiceRequestNumber { get { return Nav<IServiceRequest>(); } set { Set(value); } }
		[Column("REQLNKEY")] public ILineItemSingle RequisitionLineItem { get { return Nav<ILineItemSingle>(); } set { Set(value); } }
		[Column("PRIKEY")] public IPriority Priority { get { return Nav<IPriority>(); } set { Set(value); } }
		[Column("QTYISS")] public double QuantityIssued { get { return Get<double>(); } set { Set(value); } }
		[Column("QTYRET")] public double QuantityReturned { get { return Get<double>(); } set { Set(value); } }
		[Column("RSVBY")] public string ReservedBy { get { return Get<string>(); } set { Set(value); } }
		[Column("DTNEEDED")] public DateTime DateNeeded { get { return Get<DateTime>(); } set { Set(value); } }
		[Column("TRNLOC")] public string TransactionLocation { get { return Get<string>(); } set { Set(value); } }

		/// <summary>The number whose row was last read.</summary>
		int m_Read;

		public override Result LoadByKey()
		{
			m_Read = TransactionNumber;
			return base.LoadByKey();
		}

		/// <summary>Reads the row of the number given (pages bind only the number) unless it was read.</summary>
		internal Result Read()
		{
			return TransactionNumber > 1 && TransactionNumber != m_Read ? LoadByKey() : Result.Success;
		}

		/// <summary>
		/// Reserves Quantity of StockInformation (loaded by the caller) for the work order, group project, service request and requisition line set.
		/// Unless reserveSpecified, fails with 67995 when the bucket's available (unreserved) parts are fewer; quantity is then the parts available.
		/// </summary>
		public Result AddReserve(ref double quantity, bool reserveSpecified)
		{
			IStockInformation stock = StockInformation;
			Result result = LoadStock();
			quantity = stock.QuantityAvailable;
			double parts = Quantity * (stock.QuantityPerUOI > 0 ? stock.QuantityPerUOI : 1);
			if (!result.IsSuccess)
			{
				return result;
			}
			if (Quantity <= 0)
			{
				return new Result(1078999, ResultSeverity.Error, "The quantity to reserve must be greater than zero.");
			}
			if (!reserveSpecified && parts > quantity)
			{
				return new Result(67995, ResultSeverity.Error, "Only " + quantity + " parts are available to reserve.");
			}
			if (Priority.Code.Length > 0)
			{
				result += Priority.LoadByID();
			}

			result += BeginTransaction("AddReserve");
			TransType = "RES";
			Part = stock.Part;
			StockArea = stock.StockArea;
			Stamp();
			result += Add();
			result += Execute("UPDATE INVENTORY.PRTSTK SET QTYRSV = QTYRSV + @p0 WHERE STKKEY = @p1", parts, stock.StockInformationKey);
			m_Read = TransactionNumber;
			return result + (result.IsSuccess ? CommitTransaction("AddReserve") : RollBackTransaction("AddReserve"));
		}
	}
}
