/*
 * Builds a new database file from db/schema.sql and installs it as the process-wide
 * DataProvider.Current. Sql runs raw SQL against that database, both for setup and for checks.
 * Test parallelization is turned off for the assembly because every test shares that one current
 * provider.
 */
using System.Data;
using System.IO;
using Welririx.Core;
using Welririx.Core.Data;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>A new database from db/schema.sql in a temporary file, made DataProvider.Current.</summary>
	public static class TestDatabase
	{
		/// <summary>The checkout's folder: the one holding db/schema.sql and web/.</summary>
		public static string Root
		{
			get
			{
				// Climbs one parent at a time from the test assembly's folder until a folder
				// contains db/schema.sql.
				string folder = Path.GetDirectoryName(new System.Uri(typeof(TestDatabase).Assembly.CodeBase).LocalPath);
				while (!File.Exists(Path.Combine(folder, "db", "schema.sql")))
				{
					folder = Path.GetDirectoryName(folder);
				}
				return folder;
			}
		}

		public static void Create()
		{
			string file = Path.GetTempFileName();
			// GetTempFileName creates an empty file; deleting it keeps only the unique name for
			// CreateDatabase to build on.
			File.Delete(file);
			DataProvider.CreateDatabase(file, File.ReadAllText(Path.Combine(Root, "db", "schema.sql")));
			DataProvider.Current = DataProvider.Open(file);
		}

		public static DataTable Sql(string sql, DBParameterCollection parameters = null)
		{
			DataSet data;
			Result result = DataServices.ExecSQL(DataProvider.Current, sql, parameters, out data);
			// A failed statement fails the test with the provider's description.
			Xunit.Assert.True(result.IsSuccess, result.Description);
			// Statements that return no table, such as inserts, give null.
			return data.Tables.Count > 0 ? data.Tables[0] : null;
		}
	}
}
