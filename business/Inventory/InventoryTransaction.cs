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
		[Column("STKLOCKEY")] protected IStockLocation StockLocation { get { return Nav<IStockLocation>(); } set { Set(value); } }
		[Column("TRNQTY")] public double Quantity { get { return Get<double>(); } set { Set(value); } }
		[Column("UNITCST")] public decimal UnitCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("TRNDATE")] public DateTime TransactionDateTime { get { return Get<DateTime>(); } set { Set(value); } }
		[Column("EMPKEY")] public IEmployee TransactionBy { get { return Nav<IEmployee>(); } set { Set(value); } }
		[Column("COMMENTS")] public string Comments { get { return Get<string>(); } set { Set(value); } }
		[Column("SRCBGTNO")] public IBudgetNumber SourceBudgetKey { get { return Nav<IBudgetNumber>(); } set { Set(value); } }
		[Column("DSTBGTNO")] public IBudgetNumber DestinationBudgetKey { get { return Nav<IBudgetNumber>(); } set { Set(value); } }

		/// <summary>Quantity x UnitCost: the total cost the setup pages show.</summary>
		public decimal TotalCost { get { return UnitCost * (decimal)Quantity; } }

		/// <summary>Serial numbers and lots moved (rows as TransactionsApplet.GetTrackedInfo builds them for the part's tracking).</summary>
		public object[,] TrackedParts { get { return Get<object[,]>(); } set { Set(value); } }

		public bool OverrideSerial { get { return Get<bool>(); } set { Set(value); } }

		/// <summary>StockInformation (the stock bucket the caller gave by its key) loaded: 67890 when none is given.</summary>
		protected Result LoadStock()
		{
			return StockInformation.StockInformationKey <= 1 ? new Result(67890, ResultSeverity.Error, "This part is not stored in this location.") : StockInformation.LoadByKey();
		}

		/// <summary>Date and employee of the transaction when not given: now and the signed-in user's; its location: its stock bucket's.</summary>
		protected void Stamp()
		{
			StockLocation = StockInformation.StockLocation;
			if (TransactionDateTime <= NullDefault.DateTimeDefault)
			{
				TransactionDateTime = ServerApplication.GetDateNow();
			}
			if (TransactionBy.EmployeeID <= 1)
			{
				TransactionBy = new Welririx.Core.AccessControl.User().Employee;
			}
		}

		/// <summary>Parts on hand in the bucket that have no lot (serial) row: its row of the "none" lot.</summary>
		protected static double UntrackedParts(int stockInformationKey)
		{
			DataTable rows;
			Read("SELECT QTY FROM INVENTORY.PRTLTSK WHERE STKKEY = @p0 AND STKLOTKEY = 1", out rows, stockInformationKey);
			return rows == null || rows.Rows.Count == 0 ? 0 : Converter.CastToDouble(rows.Rows[0][0]);
		}

		/// <summary>Parts in tracked rows: one per serial number, the quantity of each lot (rows left blank count none).</summary>
		protected static double TrackedCount(IPartCatalog part, object[,] trackedParts)
		{
			double count = 0;
			for (int i = 0; i < trackedParts.GetLength(0); i++)
			{
				if (Converter.CastToString(trackedParts[i, 0]).Length > 0)
				{
					count += part.IsSerialized ? 1 : Converter.CastToDouble(trackedParts[i, 1]);
				}
			}
			return count;
		}

		/// <summary>
		/// For a serialized or lot-tracked part: 1254994 when trackedParts are not given and more parts move than the untracked ones that may,
		/// 1254996 when they are not as many as the parts moved.
		/// </summary>
		protected static Result CheckTrackedParts(IPartCatalog part, object[,] trackedParts, double parts, double untracked)
		{
			if (!part.IsSerialized && !part.IsTrackedByLotNumber)
			{
				return Result.Success;
			}
			if (trackedParts == null)
			{
				return parts > untracked ? new Result(1254994, ResultSeverity.Error, "Give the serial numbers or lots of the parts.") : Result.Success;
			}
			return TrackedCount(part, trackedParts) != parts ? new Result(1254996, ResultSeverity.Error, "The tracked parts given are not the quantity of the transaction.")
				: Result.Success;
		}

		/// <summary>The stock of a direct shipment, received and issued at once: the "none" bucket (key 1) of part, where lot rows move no stock.</summary>
		protected static IStockInformation NoStock(IPartCatalog part)
		{
			return new StockInformation { StockInformationKey = 1, Part = part };
		}

		/// <summary>
		/// Names the serial numbers or lots of parts that transaction transactionNumber moved untracked (untracked of them) from or to stock: a lot row
		/// each of its quantity times sign, no stock moving (1254898 when more than those).
		/// </summary>
		protected static Result ConvertTrackedParts(IStockInformation stock, int transactionNumber, object[,] trackedParts, double untracked, int sign)
		{
			if (TrackedCount(stock.Part, trackedParts) > untracked)
			{
				return new Result(1254898, ResultSeverity.Error, "More tracked parts were given than the transaction has untracked parts.");
			}
			return TrackLots(stock, trackedParts, transactionNumber, 0, sign);
		}

		/// <summary>
		/// Moves each tracked row's parts (rows as TransactionsApplet.GetTrackedInfo and the tracking popups build them) in the bucket's lots
		/// (PRTLTSK) by stockChange: -1 out (1254995 when the bucket does not hold it), +1 in (the serial number or lot found or created; 1254999 when
		/// a serial number is in stock already), 0 none (parts that left untracked are named); and records it as a lot row (PRTLTTN) of
		/// transactionNumber with its quantity times sign (none without a transaction); the lot rows of returnedTransaction count it as returned.
		/// </summary>
		protected static Result TrackLots(IStockInformation stock, object[,] trackedParts, int transactionNumber, int stockChange, int sign, int returnedTransaction = 0)
		{
			bool serialized = stock.Part.IsSerialized, lotTracked = stock.Part.IsTrackedByLotNumber;
			Result result = Result.Success;
			for (int i = 0; i < trackedParts.GetLength(0) && result.IsSuccess; i++)
			{
				string serial = serialized ? Converter.CastToString(trackedParts[i, 0]) : string.Empty;
				string lot = lotTracked ? Converter.CastToString(trackedParts[i, serialized ? 1 : 0]) : string.Empty;
				if (serial.Length + lot.Length == 0)
				{
					continue;
				}
				double quantity = serialized ? 1 : Converter.CastToDouble(trackedParts[i, 1]);
				object expiry = trackedParts[i, serialized && !lotTracked ? 1 : 2];
				if (expiry is DateTime && (DateTime)expiry <= NullDefault.DateTimeDefault)
				{
					expiry = null;
				}
				DataTable rows;
				result += Read("SELECT LOT.STKLOTKEY, SL.LTSKKEY, ISNULL(SL.QTY, 0) AS QTY, ISNULL((SELECT SUM(A.QTY) FROM INVENTORY.PRTLTSK A WHERE A.STKLOTKEY = LOT.STKLOTKEY), 0) AS INSTOCK"
					+ " FROM INVENTORY.PRTLOT LOT LEFT JOIN INVENTORY.PRTLTSK SL ON SL.STKLOTKEY = LOT.STKLOTKEY AND SL.STKKEY = @p0"
					+ " WHERE LOT.PRTKEY = @p1 AND ISNULL(LOT.SERNO, '') = @p2 AND ISNULL(LOT.LOTNO, '') = @p3 ORDER BY SL.QTY DESC",
					out rows, stock.StockInformationKey, stock.Part.PartKey, serial, lot);
				bool found = rows != null && rows.Rows.Count > 0;
				object lotKey = found ? rows.Rows[0]["STKLOTKEY"] : null, stockLotKey = found ? rows.Rows[0]["LTSKKEY"] : null;
				if (stockChange < 0 && (!found || Converter.CastToDouble(rows.Rows[0]["QTY"]) < quantity))
				{
					return new Result(1254995, ResultSeverity.Error, "Serial number or lot " + (serial + " " + lot).Trim() + " is not in stock at this location.");
				}
				if (stockChange > 0 && found && serialized && Converter.CastToDouble(rows.Rows[0]["INSTOCK"]) > 0)
				{
					return new Result(1254999, ResultSeverity.Error, "Serial number " + serial + " is active.");
				}
				if (!found)
				{
					result += Execute("INSERT INTO INVENTORY.PRTLOT (STKLOTKEY, PRTKEY, SERNO, LOTNO, EXPDATE) SELECT ISNULL(MAX(STKLOTKEY), 1) + 1, @p0, @p1, @p2, @p3"
						+ " FROM INVENTORY.PRTLOT", stock.Part.PartKey, serial.Length > 0 ? serial : null, lot.Length > 0 ? lot : null, expiry);
					result += Read("SELECT MAX(STKLOTKEY) AS STKLOTKEY FROM INVENTORY.PRTLOT", out rows);
					lotKey = rows.Rows[0]["STKLOTKEY"];
				}
				if (stockChange != 0 && stockLotKey != null && stockLotKey != DBNull.Value)
				{
					result += Execute("UPDATE INVENTORY.PRTLTSK SET QTY = QTY + @p0 WHERE LTSKKEY = @p1", stockChange * quantity, stockLotKey);
				}
				else if (stockChange > 0)
				{
					result += Execute("INSERT INTO INVENTORY.PRTLTSK (LTSKKEY, STKKEY, STKLOTKEY, QTY) SELECT ISNULL(MAX(LTSKKEY), 1) + 1, @p0, @p1, @p2 FROM INVENTORY.PRTLTSK",
						stock.StockInformationKey, lotKey, quantity);
				}
				if (transactionNumber > 1)
				{
					result += Execute("INSERT INTO INVENTORY.PRTLTTN (LTTNKEY, TRNNO, STKKEY, STKLOTKEY, QTY) SELECT ISNULL(MAX(LTTNKEY), 1) + 1, @p0, @p1, @p2, @p3"
						+ " FROM INVENTORY.PRTLTTN", transactionNumber, stock.StockInformationKey, lotKey, sign * quantity);
				}
				if (returnedTransaction > 1)
				{
					result += Execute("UPDATE INVENTORY.PRTLTTN SET QTYRETURN = ISNULL(QTYRETURN, 0) + @p0 WHERE TRNNO = @p1 AND STKLOTKEY = @p2", quantity, returnedTransaction, lotKey);
				}
			}
			return result;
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
