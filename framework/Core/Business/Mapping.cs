/*
 * Attributes tie a component class to its table and its properties to columns. ComponentMap reads
 * them by reflection once per type and caches the result. Query uses these maps to turn where
 * terms naming properties by common ID into SQL: the first part of an ID picks an entity table,
 * later parts walk navigation properties through LEFT JOINs, and literal values become numbered @p
 * parameters collected in Parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	/// <summary>Maps a component class to its table and key column.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TableAttribute : Attribute
	{
		public TableAttribute(string table, string keyColumn)
		{
			Table = table;
			KeyColumn = keyColumn;
		}

		public string Table { get; private set; }
		public string KeyColumn { get; private set; }
	}

	/// <summary>
	/// Maps a property (also an explicit interface implementation, for a property named like its class) to a column;
	/// on a component-typed property the column holds that component's key. ID marks the natural ID.
	/// A column with {0} is a read-only expression over the row ({0} = its table), searched and shown but never written.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ColumnAttribute : Attribute
	{
		public ColumnAttribute(string column)
		{
			Column = column;
		}

		public string Column { get; private set; }
		public bool ID { get; set; }
	}

	internal class PropertyMap
	{
		public PropertyInfo Property;
		public string Column;
		public bool ID;

		public bool IsExpression
		{
			get { return Column.Contains("{0}"); }
		}

		public string Name
		{
			// Explicit interface implementations carry the interface name before the dot; only the
			// last segment is kept, so "IWorkOrder.WorkOrderNumber" matches "WorkOrderNumber".
			get { return Property.Name.Substring(Property.Name.LastIndexOf('.') + 1); }
		}

		public bool IsNavigation
		{
			get
			{
				Type type = Property.PropertyType;
				// Any other property type counts as a reference to another component, whose column
				// holds that component's key.
				return !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime));
			}
		}

		public ComponentMap Target
		{
			get { return ComponentMap.For(Component.ClassOf(Property.PropertyType)); }
		}
	}

	/// <summary>The table, key and mapped properties of a component class.</summary>
	internal class ComponentMap
	{
		static readonly Dictionary<Type, ComponentMap> s_Maps = new Dictionary<Type, ComponentMap>();
		public readonly string Entity;
		public readonly string Table;
		public readonly string KeyColumn;
		public readonly List<PropertyMap> Properties = new List<PropertyMap>();
		public readonly PropertyMap Key;
		public readonly PropertyMap Deleted;

		ComponentMap(Type type)
		{
			Entity = type.Name;
			TableAttribute table = type.GetCustomAttribute<TableAttribute>(true);
			if (table != null)
			{
				Table = table.Table;
				KeyColumn = table.KeyColumn;
			}
			// NonPublic is needed because explicit interface implementations are private and would
			// be missed.
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				ColumnAttribute column = property.GetCustomAttribute<ColumnAttribute>(true);
				if (column != null)
				{
					Properties.Add(new PropertyMap { Property = property, Column = column.Column, ID = column.ID });
				}
			}
			// Key stays null when no mapped property uses the table's key column; Deleted when
			// none maps DELETED.
			Key = Properties.FirstOrDefault(p => p.Column == KeyColumn);
			Deleted = Properties.FirstOrDefault(p => p.Column == "DELETED");
		}

		public static ComponentMap For(Type type)
		{
			// The cache is static and shared across requests, so reads and inserts are locked;
			// each type is mapped once.
			lock (s_Maps)
			{
				ComponentMap map;
				if (!s_Maps.TryGetValue(type, out map))
				{
					s_Maps[type] = map = new ComponentMap(type);
				}
				return map;
			}
		}

		public PropertyMap Find(string name)
		{
			return Properties.FirstOrDefault(p => p.Name == name);
		}
	}

	/// <summary>Builds a SELECT over a component's table from where terms: common IDs become columns, navigations LEFT JOINs, values parameters.</summary>
	internal class Query
	{
		readonly StringBuilder m_From = new StringBuilder();
		readonly Dictionary<string, string> m_Aliases = new Dictionary<string, string>();
		readonly Dictionary<string, ComponentMap> m_Maps = new Dictionary<string, ComponentMap>();
		public readonly List<string> Tables = new List<string>();
		public readonly DBParameterCollection Parameters = new DBParameterCollection();

		public Query(ComponentMap root)
		{
			Root = AddEntity(root);
		}

		public string Root { get; private set; }

		string AddEntity(ComponentMap map)
		{
			// The first entity on a table is aliased by the table name; a second one on the same
			// table gets "T" plus the count of aliases so far.
			string alias = m_Maps.ContainsKey(map.Table) ? "T" + m_Maps.Count : map.Table;
			// Entities after the root join by comma, so a where term must link them or the rows
			// cross-multiply.
			m_From.Append((m_From.Length == 0 ? "" : ", ") + "INVENTORY." + map.Table + " " + alias);
			m_Aliases[map.Entity] = alias;
			m_Maps[alias] = map;
			Tables.Add(alias);
			return alias;
		}

		public string Select(string columns, string where, bool distinct)
		{
			return "SELECT " + (distinct ? "DISTINCT " : "") + columns + " FROM " + m_From + (where.Length > 0 ? " WHERE " + where : "");
		}

		/// <summary>The column of a common ID ("StockInformation.StockArea.StockArea"), joining the tables on its way.</summary>
		public string Column(string module, string commonId)
		{
			string[] parts = commonId.Split('.');
			string alias;
			// The first part names an entity; if the query does not hold it yet, its class is
			// looked up in the module's namespace and added to FROM.
			if (!m_Aliases.TryGetValue(parts[0], out alias))
			{
				Type type = typeof(Component).Assembly.GetType("Welririx." + module + "." + parts[0]);
				if (type == null)
				{
					throw new ArgumentException("Unknown common ID " + module + ":" + commonId);
				}
				alias = AddEntity(ComponentMap.For(type));
			}
			ComponentMap map = m_Maps[alias];
			string path = parts[0];
			for (int i = 1; i < parts.Length; i++)
			{
				PropertyMap property = map.Find(parts[i]);
				// Every part before the last must be a navigation, because only navigations can be
				// walked further.
				if (property == null || i < parts.Length - 1 && !property.IsNavigation)
				{
					throw new ArgumentException("Unknown common ID " + module + ":" + commonId);
				}
				// A navigation followed by its target's key name needs no join. Example:
				// "StockInformation.StockArea.StockArea" where StockArea's key property is
				// StockArea returns the StockInformation row's own StockArea column.
				if (i == parts.Length - 1 || (i == parts.Length - 2 && property.Target.Key.Name == parts[i + 1]))
				{
					return property.IsExpression ? string.Format(property.Column, alias) : alias + "." + property.Column;
				}
				path += "." + parts[i];
				ComponentMap target = property.Target;
				string joined;
				// Joins are reused per path, so two terms through the same navigation share one
				// alias.
				if (!m_Aliases.TryGetValue(path, out joined))
				{
					joined = "T" + m_Maps.Count;
					// LEFT JOIN keeps the root row when the reference column is null.
					m_From.Append(" LEFT JOIN INVENTORY." + target.Table + " " + joined + " ON " + joined + "." + target.KeyColumn + " = " + alias + "." + property.Column);
					m_Aliases[path] = joined;
					m_Maps[joined] = target;
				}
				alias = joined;
				map = target;
			}
			// Reached only for a bare entity name such as "WorkOrder", which yields its key
			// column.
			return alias + "." + map.KeyColumn;
		}

		/// <summary>The where text of the terms, joined by join (And unless Or).</summary>
		public string Condition(IEnumerable<IDOperative> ops, Concatinator join)
		{
			StringBuilder sql = new StringBuilder();
			foreach (IDOperative op in ops)
			{
				string connector = join == Concatinator.Or ? " OR " : " AND ";
				string text;
				if (op is IDOpFreeForm)
				{
					text = ((IDOpFreeForm)op).Sql.Trim();
					// Free-form text starting with AND or OR sets its own connector: "or X = 1"
					// becomes " OR X = 1".
					Match own = Regex.Match(text, @"^(AND|OR)\s+", RegexOptions.IgnoreCase);
					if (own.Success)
					{
						text = text.Substring(own.Length);
						connector = " " + own.Groups[1].Value.ToUpper() + " ";
					}
				}
				else if (op is IDOpNestCollection)
				{
					IDOpNestCollection nest = (IDOpNestCollection)op;
					text = Condition(nest.Items, nest.Inner);
					text = text.Length > 0 ? "(" + text + ")" : text;
					// An Outer of None keeps the connector chosen by join.
					connector = nest.Outer == Concatinator.Or ? " OR " : nest.Outer == Concatinator.And ? " AND " : connector;
				}
				else
				{
					text = Term((IDOperativeByCommonID)op);
				}
				// Empty terms are skipped, and the first appended term gets no connector, so the
				// text never starts with AND or OR.
				if (text.Length > 0)
				{
					sql.Append(sql.Length > 0 ? connector : "").Append(text);
				}
			}
			return sql.ToString();
		}

		string Term(IDOperativeByCommonID op)
		{
			// A term built without a comparison only names a column and adds nothing to the
			// condition.
			if (!op.HasComparison)
			{
				return string.Empty;
			}
			string column = Column(op.Module, op.CommonID);
			object value = op.Value;
			switch (op.Operator)
			{
				case ComparisonOperator.IsNull:
					// A value of false turns the test into IS NOT NULL; any other value, including
					// null, tests IS NULL.
					return column + (value is bool && !(bool)value ? " IS NOT NULL" : " IS NULL");
				case ComparisonOperator.In:
				case ComparisonOperator.IN:
				case ComparisonOperator.NotIn:
					string inList = op.Operator == ComparisonOperator.NotIn ? " NOT IN " : " IN ";
					if (value is IDOpFreeForm)
					{
						return column + inList + ((IDOpFreeForm)value).Sql;
					}
					List<string> items = new List<string>();
					foreach (object item in (System.Collections.IEnumerable)value)
					{
						items.Add(Value(item));
					}
					if (items.Count == 0)
					{
						// An empty list would be invalid SQL, so IN becomes always false and NOT
						// IN always true.
						return op.Operator == ComparisonOperator.NotIn ? "1 = 1" : "1 = 0";
					}
					return column + inList + "(" + string.Join(", ", items) + ")";
				case ComparisonOperator.Like:
					return column + " LIKE " + Value(value);
				case ComparisonOperator.StartsWith:
					// The prefix gets a trailing wildcard: "AB" becomes a parameter holding "AB%".
					return column + " LIKE " + Value(Converter.CastToString(value) + "%");
				case ComparisonOperator.NotEqual:
					return column + " <> " + Value(value);
				case ComparisonOperator.GreaterThan:
					return column + " > " + Value(value);
				case ComparisonOperator.GreatThanOrEqual:
					return column + " >= " + Value(value);
				case ComparisonOperator.LessThanOrEqual:
					return column + " <= " + Value(value);
				default:
					return column + " = " + Value(value);
			}
		}

		string Value(object value)
		{
			IDOperativeByCommonID other = value as IDOperativeByCommonID;
			// A value that is itself a common ID compares two columns, joining its tables as
			// needed.
			if (other != null)
			{
				return Column(other.Module, other.CommonID);
			}
			if (value is IDOpFreeForm)
			{
				return "(" + ((IDOpFreeForm)value).Sql + ")";
			}
			// Names follow the parameter count (@p0, @p1, …); nested groups share this collection,
			// so names stay unique within one query.
			string name = "@p" + Parameters.Count;
			Parameters.Add(new DBParameter(name, value));
			return name;
		}
	}
}
