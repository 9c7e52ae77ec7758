/*
 * Checks how Result's + operator merges results.
 */
using Welririx.Core;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	public class ResultTests
	{
		[Fact]
		public void PlusKeepsTheWorstAndLeavesSuccessUntouched()
		{
			Result result = Result.Success;
			// The information result is dropped; the error then wins over the later warning,
			// keeping code 997 and its text, while Result.Success stays unchanged.
			result += new Result(67890, ResultSeverity.Information, "not stored");
			result += new Result(997, ResultSeverity.Error, "failed");
			result += new Result(5, ResultSeverity.Warning, "warn");
			Assert.False(result.IsSuccess);
			Assert.Equal(997, result.Code);
			Assert.Equal("failed", result.Description);
			Assert.True(Result.Success.IsSuccess);
			Assert.Equal(ResultSeverity.Success, Result.Success.Severity);
		}
	}
}
