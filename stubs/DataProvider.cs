// Stand-in for the product's SQL Server provider (SQL Server can't be had here): a SQLite file through Mono.Data.Sqlite.
// The file is attached as INVENTORY to an empty main database, so both INVENTORY.PRTLTTN and bare PRTTRNV name its tables;
// SQL Server's ISNULL(a, b) is turned into SQLite's IFNULL(a, b) on the way in. Reports PlatformVendor.SQLSERVER.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
	/// <summary>The database: one shared connection, its named transactions (savepoints) and statements.</summary>
	public class DataProvider
	{
		static DataProvider s_Current;
		static readonly Regex s_IsNull = new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase);
		readonly SqliteConnection m_Connection;
		readonly List<string> m_Transactions = new List<string>();

		DataProvider(SqliteConnection connection)
		{
			m_Connection = connection;
		}

		public PlatformVendor PlatformVendor
		{
			get { return PlatformVendor.SQLSERVER; }
		}

		/// <summary>The application's database; when not set, the file of appSetting "DatabaseFile".</summary>
		public static DataProvider Current
		{
			get
			{
				if (s_Current == null)
				{
					s_Current = Open(ServerApplication.MapPath(ConfigurationManager.AppSettings["DatabaseFile"]));
				}
				return s_Current;
			}
			set { s_Current = value; }
		}

		public static DataProvider Open(string file)
		{
			if (!File.Exists(file))
			{
				throw new FileNotFoundException("Database file not found.", file);
			}
			SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = "ATTACH DATABASE @file AS INVENTORY";
				command.Parameters.Add(new SqliteParameter("@file", file));
				command.ExecuteNonQuery();
			}
			return new DataProvider(connection);
		}

		public static void CreateDatabase(string file, string schemaSql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
			{
				connection.Open();
				using (SqliteCommand command = connection.CreateCommand())
				{
					command.CommandText = schemaSql;
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>Runs a statement; a SELECT fills data (NoDataFound when its first table is empty).</summary>
		internal Result Query(string sql, DBParameterCollection parameters, out DataSet data)
		{
			data = new DataSet();
			try
			{
				lock (m_Connection)
				{
					using (SqliteCommand command = CreateCommand(sql, parameters))
					{
						new SqliteDataAdapter(command).Fill(data);
					}
				}
			}
			catch (Exception ex)
			{
				return new Result(ex);
			}
			return data.Tables.Count == 0 || data.Tables[0].Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		internal Result Execute(string sql, DBParameterCollection parameters)
		{
			try
			{
				lock (m_Connection)
				{
					using (SqliteCommand command = CreateCommand(sql, parameters))
					{
						command.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				return new Result(ex);
			}
			return Result.Success;
		}

		SqliteCommand CreateCommand(string sql, DBParameterCollection parameters)
		{
			SqliteCommand command = m_Connection.CreateCommand();
			command.CommandText = s_IsNull.Replace(sql, "IFNULL(");
			if (parameters != null)
			{
				foreach (DBParameter parameter in parameters)
				{
					command.Parameters.Add(new SqliteParameter(parameter.Name, ToDb(parameter.Value)));
				}
			}
			return command;
		}

		static object ToDb(object value)
		{
			if (value == null)
			{
				return DBNull.Value;
			}
			if (value is bool)
			{
				return (bool)value ? 1 : 0;
			}
			if (value is char)
			{
				return value.ToString();
			}
			if (value is Enum)
			{
				return Convert.ToInt32(value);
			}
			return value is decimal ? Convert.ToDouble(value) : value;
		}

		internal Result BeginTransaction(string name)
		{
			Result result = Execute("SAVEPOINT " + Quote(name), null);
			if (result.IsSuccess)
			{
				m_Transactions.Add(name);
			}
			return result;
		}

		internal Result CommitTransaction(string name)
		{
			int index = m_Transactions.LastIndexOf(name);
			if (index < 0)
			{
				return Result.Error("No transaction " + name + " is open.");
			}
			m_Transactions.RemoveRange(index, m_Transactions.Count - index);
			return Execute("RELEASE " + Quote(name), null);
		}

		/// <summary>Rolls back the named transaction, or all open ones when name is null; nothing open is no error.</summary>
		internal Result RollBackTransaction(string name)
		{
			int index = name == null ? 0 : m_Transactions.LastIndexOf(name);
			if (index < 0 || m_Transactions.Count == 0)
			{
				return Result.Success;
			}
			string savepoint = Quote(m_Transactions[index]);
			m_Transactions.RemoveRange(index, m_Transactions.Count - index);
			return Execute("ROLLBACK TO " + savepoint + "; RELEASE " + savepoint, null);
		}

		static string Quote(string name)
		{
			return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
		}
	}
}
