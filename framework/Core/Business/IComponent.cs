using Welririx.Core;

namespace Welririx.Core.Business
{
	/// <summary>A business component: one row of its table, loaded and saved through the shared connection.</summary>
	public interface IComponent
	{
		object PrimaryKey { get; set; }
		bool IsNoDataFound { get; }
		bool ProcessCollectionsRecursively { get; set; }
		Result LoadByID();
		Result LoadByKey();
		Result Clear();
		Result Add();
		Result Update();
		object GetProperty(string propertyPath);
		Result SetProperty(string propertyPath, object value);
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
		Result RollBackTransaction();
	}

	/// <summary>A loaded list of components.</summary>
	public interface IComponentCollection
	{
		/// <summary>
		/// AppletHost.Show casts a bound collection to IEnumerable for its grid, so an
		/// implementation must also be enumerable or that cast throws.
		/// </summary>
		IComponent this[int index] { get; }
		int Count { get; }
	}
}
