using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Inventory
{
	/// <summary>
	/// What every transaction row of PRTTRNV has, whatever its type (ISS, REC, TFR, RES, ADJ, ...): number, type, part, stock bucket,
	/// quantity, cost, date, employee, comments and budgets; and the SQL the business operations run on the shared connection.
	/// </summary>
	[Table("PRTTRNV", "TRNNO")]
	public abstract class InventoryTransaction : Component
	{
		[Column("TRNNO")] public int TransactionNumber { get { return Get<int>(); } set { Set(value); } }
		[Column("TRNTYPE")] public string TransType { get { return Get<string>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("STKAREAKEY")] public IStockArea StockArea { get { return Nav<IStockArea>(); } set { Set(value); } }
		[Column("STKKEY")] public IStockInformation StockInformation { get { return Nav<IStockInformation>(); } set { Set(value); } }
		[Column("TRNQTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
		[Column("UNITCST")] public decimal UnitCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("TRNDATE")] public DateTime TransactionDateTime { get { return Get<DateTime>(); } set { Set(value); } }
		[Column("EMPKEY")] public IEmployee TransactionBy { get { return Nav<IEmployee>(); } set { Set(value); } }
		[Column("COMMENTS")] public string Comments { get { return Get<string>(); } set { Set(value); } }
		[Column("SRCBGTNO")] public IBudgetNumber SourceBudgetKey { get { return Nav<IBudgetNumber>(); } set { Set(value); } }
		[Column("DSTBGTNO")] public IBudgetNumber DestinationBudgetKey { get { return Nav<IBudgetNumber>(); } set { Set(value); } }

		/// <summary>Serial numbers and lots moved (rows as TransactionsApplet.GetTrackedInfo builds them for the part's tracking).</summary>
		public object[,] TrackedParts { get { return Get<object[,]>(); } set { Set(value); } }

		public bool OverrideSerial { get { return Get<bool>(); } set { Set(value); } }

		/// <summary>Date and employee of the transaction when not given: now and the signed-in user's.</summary>
		protected void Stamp()
		{
			if (TransactionDateTime <= NullDefault.DateTimeDefault)
			{
				TransactionDateTime = ServerApplication.GetDateNow();
			}
			if (TransactionBy.EmployeeID <= 1)
			{
				TransactionBy = new Welririx.Core.AccessControl.User().Employee;
			}
		}

		static DBParameterCollection Parameters(object[] values)
		{
			DBParameterCollection parameters = new DBParameterCollection();
			for (int i = 0; i < values.Length; i++)
			{
				parameters.Add(new DBParameter("@p" + i, values[i]));
			}
			return parameters;
		}

		/// <summary>Runs sql with values as @p0, @p1, ...</summary>
		protected internal static Result Execute(string sql, params object[] values)
		{
			return DataProvider.Current.Execute(sql, Parameters(values));
		}

		/// <summary>Reads the rows of sql with values as @p0, @p1, ... (null when it gives no table).</summary>
		protected internal static Result Read(string sql, out DataTable rows, params object[] values)
		{
			DataSet data;
			Result result = DataServices.ExecSQL(DataProvider.Current, sql, Parameters(values), out data);
			rows = data.Tables.Count > 0 ? data.Tables[0] : null;
			return result;
		}
	}
}
