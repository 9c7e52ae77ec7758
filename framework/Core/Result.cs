using System;

namespace Welririx.Core
{
	/// <summary>Severity of a Result, from best to worst; ERROR is the spelling one caller uses for Error; callers test a result with nothing wrong as Success or as Information.</summary>
	public enum ResultSeverity
	{
		Success = 0,
		ones = 1,
		Information = Success,
		Warning = 3,
		Error = 4,
		ERROR = Error
	}

	/// <summary>Outcome of every framework and business call; + keeps the worst.</summary>
	[Serializable]
	public class Result
	{
		public const long NoDataFoundCode = 1;

		public Result() : this(0, ResultSeverity.Success, string.Empty) { }

		public Result(long code, ResultSeverity severity, string description) : this(code, severity, description, null) { }

		public Result(long code, ResultSeverity severity, string description, Exception ex)
		{
			Code = code;
			Severity = severity;
			Description = description ?? string.Empty;
			Exception = ex;
		}

		public Result(Exception ex) : this(-1, ResultSeverity.Error, ex.Message, ex) { }

		public static Result Success { get { return new Result(); } }

		public static Result NoDataFound { get { return new Result(NoDataFoundCode, ResultSeverity.Information, "No data found.") { IsNoDataFound = true }; } }

		public static Result Error(string description) { return new Result(-1, ResultSeverity.Error, description); }

		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Description { get; private set; }
		public Exception Exception { get; private set; }
		public bool IsNoDataFound { get; private set; }
		public bool IsSuccess { get { return Severity < ResultSeverity.Error; } }
		public bool HasFailed { get { return !IsSuccess; } }

		public static Result operator +(Result a, Result b)
		{
			if (a == null) return b;
			if (b == null) return a;
			Result worst = b.Severity > a.Severity ? b : a;
			return new Result(worst.Code, worst.Severity, worst.Description, worst.Exception) { IsNoDataFound = a.IsNoDataFound || b.IsNoDataFound };
		}

		public override string ToString() { return Severity + " " + Code + ": " + Description; }
	}
}
