using System.Collections;
using System.Collections.Generic;

namespace Welririx.Core.Data
{
	/// <summary>Comparison of a where term; several spellings name the same comparison.</summary>
	public enum ComparisonOperator
	{
		/// <summary>
		/// The four Equal spellings all give "="; In and IN both give IN.
		/// </summary>
		Equal,
		Equals,
		EqualsTo,
		EqualTo,
		NotEqual,
		Like,
		StartsWith,
		In,
		IN,
		NotIn,
		GreaterThan,
		GreatThanOrEqual,
		LessThanOrEqual,
		IsNull
	}

	/// <summary>How a term joins its neighbour (spelling as in the code).</summary>
	public enum Concatinator
	{
		/// <summary>
		/// Query joins None like And; as a group's Outer it keeps the enclosing connector.
		/// </summary>
		None,
		And,
		Or
	}

	/// <summary>Database vendor of a provider.</summary>
	public enum PlatformVendor
	{
		SQLSERVER,
		ORACLE,
		/// <summary>
		/// Oracle equals ORACLE, so both names give one value and ToString may return either.
		/// </summary>
		Oracle = ORACLE
	}

	/// <summary>A term of a where clause.</summary>
	public interface IDOperative
	{
	}

	/// <summary>A term on a component property named by its common ID ("Entity.Property.Property") in a module ("Inventory").</summary>
	public class IDOperativeByCommonID : IDOperative
	{
		public IDOperativeByCommonID(string module, string commonId)
		{
			Module = module;
			CommonID = commonId;
		}

		/// <summary>
		/// Only this constructor sets HasComparison; a term from the other writes nothing in a
		/// where, but can be another term's value, naming a column.
		/// </summary>
		public IDOperativeByCommonID(string module, string commonId, ComparisonOperator op, object value) : this(module, commonId)
		{
			Operator = op;
			Value = value;
			HasComparison = true;
		}

		public string Module { get; private set; }
		public string CommonID { get; private set; }
		public ComparisonOperator Operator { get; private set; }
		public object Value { get; private set; }
		internal bool HasComparison { get; private set; }
	}

	/// <summary>Literal SQL: a condition, or the value of an IN term; text starting with AND/OR brings its own connector.</summary>
	public class IDOpFreeForm : IDOperative
	{
		public IDOpFreeForm(string sql)
		{
			Sql = sql;
		}

		public string Sql { get; private set; }
	}

	/// <summary>A parenthesised group: items joined by inner, the group joined to the term before it by outer.</summary>
	public class IDOpNestCollection : IDOperative
	{
		public IDOpNestCollection(DBOperativeCollection items, Concatinator inner, Concatinator outer)
		{
			Items = items;
			Inner = inner;
			Outer = outer;
		}

		public DBOperativeCollection Items { get; private set; }
		public Concatinator Inner { get; private set; }
		public Concatinator Outer { get; private set; }
	}

	/// <summary>A where clause: its terms joined by AND.</summary>
	public class DBOperativeCollection : IEnumerable<IDOperative>
	{
		readonly List<IDOperative> m_Items = new List<IDOperative>();

		public int Add(IDOperative op)
		{
			m_Items.Add(op);
			// Returns the new term's index.
			return m_Items.Count - 1;
		}

		public void AddSearch(IDOperative op)
		{
			m_Items.Add(op);
		}

		public void Clear()
		{
			m_Items.Clear();
		}

		public int Count
		{
			get { return m_Items.Count; }
		}

		public IEnumerator<IDOperative> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>Collects the where terms of a search; WhereOperatives stays null until a term is added.</summary>
	public class SqlBuilder
	{
		/// <summary>
		/// Readers must check for null: a builder with no terms has no collection.
		/// </summary>
		public DBOperativeCollection WhereOperatives { get; private set; }

		public void AddWhereIDOperative(IDOperative op)
		{
			if (WhereOperatives == null)
			{
				WhereOperatives = new DBOperativeCollection();
			}
			WhereOperatives.Add(op);
		}

		public void AddWhereIDOperativeByCommonID(IDOperativeByCommonID op)
		{
			AddWhereIDOperative(op);
		}
	}

	/// <summary>Named SQL parameter ("@LOTNO").</summary>
	public class DBParameter
	{
		public DBParameter(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public object Value { get; private set; }
	}

	/// <summary>Parameters of a statement.</summary>
	public class DBParameterCollection : List<DBParameter>
	{
	}
}
