/*
 * Exercises the data layer directly against a test database that the constructor creates and seeds
 * before every test. The tests cover loading a row by its identifying fields and rolling back an
 * added row inside a named transaction. They also filter stock rows by common-id paths, both
 * through a typed collection and through the generic search, and run a raw lot query written for
 * SQL Server.
 */
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	public class DataLayerTests
	{
		public DataLayerTests()
		{
			TestDatabase.Create();
			// Seeded stock rows: 2 is P-1 in MAIN at A1, 3 is P-1 in EAST at B1, and 4 is P-2 in
			// MAIN at A1. Row 5 repeats row 2's part, area and location but is marked deleted.
			TestDatabase.Sql("INSERT INTO PRTAREA (STKAREAKEY, STKAREA) VALUES (2, 'MAIN'), (3, 'EAST');"
				+ "INSERT INTO PRTCAT (PRTKEY, PRTNO, PRTDESC) VALUES (2, 'P-1', 'Bolt'), (3, 'P-2', 'Nut');"
				+ "INSERT INTO PRTLOC (STKLOCKEY, STKLOC, STKAREAKEY) VALUES (2, 'A1', 2), (3, 'B1', 3);"
				+ "INSERT INTO PRTSTK (STKKEY, PRTKEY, STKAREAKEY, STKLOCKEY, DELETED) VALUES (2, 2, 2, 2, 0), (3, 2, 3, 3, 0), (4, 3, 2, 2, 0), (5, 2, 2, 2, 1);");
		}

		[Fact]
		public void LoadByIDFindsTheRowOrReportsNoData()
		{
			IStockLocation location = (IStockLocation)ServerApplication.NewComponent("Welririx.Inventory.StockLocation", null, null);
			// The stock area is loaded first, by name EAST and not deleted; the location B1 then
			// loads as key 3.
			location.StockArea.StockArea = "EAST";
			location.StockArea.IsDeleted = 0;
			Assert.True(location.StockArea.LoadByID().IsSuccess);
			location.LocationName = "B1";
			Result found = location.LoadByID();
			Assert.False(found.IsNoDataFound);
			Assert.Equal(3, location.StockLocationKey);

			IPartCatalog part = new PartCatalog { PartNumber = "P-9" };
			Result missing = part.LoadByID();
			// A missing row is not a failure: the result stays successful, and both the result and
			// the part report NoDataFound.
			Assert.True(missing.IsSuccess && missing.IsNoDataFound && part.IsNoDataFound);
		}

		[Fact]
		public void RolledBackAddLeavesNoRowAndKeepsTheFailure()
		{
			IPartCatalog part = new PartCatalog { PartNumber = "P-NEW" };
			part.BeginTransaction("Save");
			Assert.True(part.Add().IsSuccess);
			// Parts 2 and 3 are already seeded, so the added part gets key 4.
			Assert.Equal(4, part.PartKey);
			Result result = new Result(67890, ResultSeverity.Error, "not stored here");
			// Adding the rollback's result to an earlier error keeps that error's code. A caller
			// can therefore roll back and still return the first failure.
			result += part.RollBackTransaction("Save");
			Assert.Equal(67890, result.Code);
			// The rollback removed the added row, so a fresh load of P-NEW finds nothing.
			Assert.True(new PartCatalog { PartNumber = "P-NEW" }.LoadByID().IsNoDataFound);
		}

		[Fact]
		public void CommonIDWhereListSelectsExactlyTheMatchingRows()
		{
			DBOperativeCollection wheres = new DBOperativeCollection();
			wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, "MAIN"));
			wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.EqualsTo, "P-1"));
			wheres.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equals, 0));
			IStockInformationCollection buckets = new StockInformationCollection();
			Assert.True(buckets.Load(wheres).IsSuccess);
			// Of the four stock rows, only row 2 matches all three filters: row 3 is in EAST, row
			// 4 holds P-2 and row 5 is deleted.
			Assert.Equal(new[] { 2 }, buckets.Cast<IStockInformation>().Select(b => b.StockInformationKey));
			Assert.Equal("A1", ((IStockInformation)buckets[0]).StockLocation.LocationName);

			DataTable rows;
			// The generic search takes the same where list and returns the same single row, with
			// the key under the column StockInformationKey.
			Assert.True(Component.Search("Welririx.Inventory.StockInformation", wheres, false, out rows).IsSuccess);
			Assert.Equal(2, Converter.CastToInt(rows.Rows.Cast<DataRow>().Single()["StockInformationKey"]));
		}

		[Fact]
		public void LotQueryOfTheReturnFromIssuePopupSumsTheIssuedLot()
		{
			// Lot L-A has two rows in transaction 5, while L-B's only row belongs to transaction
			// 6, which the query leaves out.
			TestDatabase.Sql("INSERT INTO PRTLOT (STKLOTKEY, PRTKEY, LOTNO) VALUES (2, 2, 'L-A'), (3, 2, 'L-B');"
				+ "INSERT INTO PRTLTTN (LTTNKEY, TRNNO, STKKEY, STKLOTKEY, QTY, QTYRETURN) VALUES (2, 5, 2, 2, -3, 1), (3, 5, 2, 2, -2, NULL), (4, 6, 2, 3, -7, NULL);");
			int m_TranNo = 5;
			// LotTrackedPartPopupApplet, RFI on SQL Server, lot number searched
			string sSQL = "SELECT LOT.LOTNO, SUM(-LOTTRN.QTY - ISNULL(LOTTRN.QTYRETURN, 0)) QTYAVAIL, LOT.EXPDATE";
			sSQL += " FROM INVENTORY.PRTLTTN LOTTRN, INVENTORY.PRTLOT LOT";
			sSQL += " WHERE LOTTRN.STKLOTKEY = LOT.STKLOTKEY";
			sSQL += " AND LOTTRN.TRNNO = " + m_TranNo;
			sSQL += " AND LOT.LOTNO IS NOT NULL";
			sSQL = sSQL + " AND LOT.LOTNO LIKE @LOTNO";
			sSQL += " GROUP BY LOT.LOTNO, LOT.EXPDATE";
			DBParameterCollection parameters = new DBParameterCollection();
			parameters.Add(new DBParameter("@LOTNO", "L-%"));

			// DataProvider rewrites the query's ISNULL to IFNULL before the statement runs.
			DataRow lot = TestDatabase.Sql(sSQL, parameters).Rows.Cast<DataRow>().Single();
			Assert.Equal("L-A", lot["LOTNO"]);
			// Worked: (3 - 1) + (2 - 0) = 4, with the NULL return counting as 0.
			Assert.Equal(4.0, Converter.CastToDouble(lot["QTYAVAIL"]));
		}
	}
}
