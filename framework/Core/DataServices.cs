using System.Data;
using Welririx.Core.Data;

namespace Welririx.Core
{
	/// <summary>Raw SQL access.</summary>
	public static class DataServices
	{
		/// <summary>Runs sql with its parameters; data.Tables[0] holds the rows; NoDataFound when there are none.</summary>
		public static Result ExecSQL(DataProvider provider, string sql, DBParameterCollection parameters, out DataSet data)
		{
			// The provider's Result and DataSet go back to the caller unchanged.
			return provider.Query(sql, parameters, out data);
		}
	}
}
