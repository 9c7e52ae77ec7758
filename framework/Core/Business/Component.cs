using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	/// <summary>
	/// A business component mapped to one row of its table by [Table] and [Column] attributes.
	/// Properties keep their values here (Get/Set); a component-typed property (navigation) holds the other component's key
	/// in its column and creates that component on first get, loaded when the key is known.
	/// </summary>
	public abstract class Component : IComponent
	{
		/// <summary>
		/// This is shared across threads; ClassOf locks it.
		/// </summary>
		static readonly Dictionary<Type, Type> s_Classes = new Dictionary<Type, Type>();
		/// <summary>
		/// Values are keyed by property name, which CallerMemberName supplies to Get, Set and Nav.
		/// </summary>
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		internal ComponentMap Map
		{
			get { return ComponentMap.For(GetType()); }
		}

		public bool IsNoDataFound { get; protected set; }

		public bool ProcessCollectionsRecursively { get; set; }

		public object PrimaryKey
		{
			get { return Map.Key.Property.GetValue(this); }
			set { Map.Key.Property.SetValue(this, ConvertTo(value, Map.Key.Property.PropertyType)); }
		}

		protected T Get<T>([CallerMemberName] string name = null)
		{
			object value;
			// A stored value of another type, such as a navigation's int key, reads as the
			// default.
			if (m_Values.TryGetValue(name, out value) && value is T)
			{
				return (T)value;
			}
			// A string reads as empty rather than null, so callers can Trim it without a check.
			return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
		}

		protected void Set(object value, [CallerMemberName] string name = null)
		{
			m_Values[name] = value;
		}

		/// <summary>The component of a navigation property, created (and loaded by the stored key) on first get.</summary>
		protected T Nav<T>([CallerMemberName] string name = null) where T : class
		{
			object value;
			// The stored value may be a component, an int key written by Fill, or absent.
			m_Values.TryGetValue(name, out value);
			T nav = value as T;
			if (nav == null)
			{
				Component component = Create(typeof(T));
				int key = Converter.CastToInt(value);
				// With a key of 0 or less the component is created unloaded.
				if (key > 0)
				{
					component.PrimaryKey = key;
					component.LoadByKey();
				}
				// The component is cached so later gets return the same object with its edits.
				m_Values[name] = nav = (T)(object)component;
			}
			return nav;
		}

		/// <summary>The class for a component type: the type itself, or the one class implementing the interface.</summary>
		public static Type ClassOf(Type type)
		{
			lock (s_Classes)
			{
				Type found;
				if (!s_Classes.TryGetValue(type, out found))
				{
					// The first class in Component's assembly that implements the interface wins;
					// an interface with no implementation makes First throw
					// InvalidOperationException.
					found = type.IsInterface ? typeof(Component).Assembly.GetTypes().First(t => type.IsAssignableFrom(t) && t.IsClass && !t.IsAbstract) : type;
					s_Classes[type] = found;
				}
				return found;
			}
		}

		internal static Component Create(Type type)
		{
			return (Component)Activator.CreateInstance(ClassOf(type));
		}

		internal static object ConvertTo(object value, Type type)
		{
			// Null, DBNull and "" for a non-string type become "" for a string, the type's default
			// for a value type, and null otherwise; "" to int gives 0.
			if (value == null || value is DBNull || value is string && ((string)value).Length == 0 && type != typeof(string))
			{
				return type == typeof(string) ? string.Empty : type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			if (type == typeof(int))
			{
				return Converter.CastToInt(value);
			}
			if (type == typeof(double))
			{
				return Converter.CastToDouble(value);
			}
			if (type == typeof(bool))
			{
				return Converter.CastToBool(value);
			}
			if (type == typeof(string))
			{
				return Converter.CastToString(value);
			}
			if (type.IsEnum)
			{
				// Strings match enum names, ignoring case; numbers match enum values.
				return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, Converter.CastToInt(value));
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		static bool IsSet(object value)
		{
			if (value == null || value is DBNull)
			{
				return false;
			}
			if (value is string)
			{
				return ((string)value).Length > 0;
			}
			// A DateTime or a non-convertible object always counts as set; a number counts only
			// when it is non-zero.
			return !(value is IConvertible) || value is DateTime || Converter.CastToDouble(value) != 0;
		}

		int NavKey(PropertyMap property)
		{
			object value;
			m_Values.TryGetValue(property.Name, out value);
			Component component = value as Component;
			// The key comes from the loaded component when there is one, else from the raw stored
			// key.
			return component != null ? Converter.CastToInt(component.PrimaryKey) : Converter.CastToInt(value);
		}

		object ColumnValue(PropertyMap property)
		{
			if (property.IsNavigation)
			{
				int key = NavKey(property);
				// An unset navigation is written as 1, which is why other code treats a key of 1
				// or less as none.
				return key > 0 ? key : 1;
			}
			return property.Property.GetValue(this);
		}

		internal void Fill(DataRow row)
		{
			foreach (PropertyMap property in Map.Properties)
			{
				// Columns missing from the row leave those properties as they were.
				if (row.Table.Columns.Contains(property.Column))
				{
					object value = row[property.Column];
					// Navigations keep only the int key; Nav creates the component on first get.
					m_Values[property.Name] = property.IsNavigation ? Converter.CastToInt(value) : ConvertTo(value, property.Property.PropertyType);
				}
			}
		}

		static DataProvider Provider
		{
			get { return DataProvider.Current; }
		}

		DBOperativeCollection Term(DBOperativeCollection ops, string property, object value)
		{
			ops.Add(new IDOperativeByCommonID(null, Map.Entity + "." + property, ComparisonOperator.EqualTo, value));
			return ops;
		}

		/// <summary>Loads the first row matching the where terms (common IDs of this component).</summary>
		public Result Load(DBOperativeCollection wheres)
		{
			Query query = new Query(Map);
			string where = query.Condition(wheres, Concatinator.And);
			DataSet data;
			// Among several matches the row with the lowest key is loaded.
			Result result = Provider.Query(query.Select(query.Root + ".*", where, false) + " ORDER BY " + query.Root + "." + Map.KeyColumn + " LIMIT 1", query.Parameters, out data);
			IsNoDataFound = result.IsNoDataFound;
			if (result.IsSuccess && !result.IsNoDataFound)
			{
				Fill(data.Tables[0].Rows[0]);
			}
			return result;
		}

		/// <summary>Loads the row matching a predicate of == terms joined by &amp;&amp; (info => info.Part.PartKey == k &amp;&amp; info.IsDeleted == 0).</summary>
		public Result Load<T>(Expression<Func<T, bool>> predicate)
		{
			DBOperativeCollection ops = new DBOperativeCollection();
			AddTerms(predicate.Body, ops);
			return Load(ops);
		}

		void AddTerms(Expression expression, DBOperativeCollection ops)
		{
			// A body that is not binary, such as a bare bool member, throws InvalidCastException
			// here.
			BinaryExpression binary = (BinaryExpression)expression;
			if (binary.NodeType == ExpressionType.AndAlso)
			{
				AddTerms(binary.Left, ops);
				AddTerms(binary.Right, ops);
				return;
			}
			if (binary.NodeType != ExpressionType.Equal)
			{
				throw new ArgumentException("Only == and && can be loaded by: " + expression);
			}
			List<string> path = new List<string>();
			Expression member = binary.Left;
			// Convert nodes, for example an enum compared as int, are unwrapped; the path builds
			// from the parameter outward, so info.Part.PartKey gives "Part.PartKey".
			while (!(member is ParameterExpression))
			{
				UnaryExpression convert = member as UnaryExpression;
				if (convert != null)
				{
					member = convert.Operand;
					continue;
				}
				MemberExpression access = (MemberExpression)member;
				path.Insert(0, access.Member.Name);
				member = access.Expression;
			}
			// The right side is evaluated now, so captured variables are read at load time.
			object value = Expression.Lambda<Func<object>>(Expression.Convert(binary.Right, typeof(object))).Compile()();
			Term(ops, string.Join(".", path), value);
		}

		/// <summary>Loads by the key when it is set, else by the ID.</summary>
		public Result Load()
		{
			return Converter.CastToInt(PrimaryKey) > 0 ? LoadByKey() : LoadByID();
		}

		public virtual Result LoadByKey()
		{
			return Load(Term(new DBOperativeCollection(), Map.Key.Name, PrimaryKey));
		}

		/// <summary>Loads by the ID values that are set (and IsDeleted = 0 when the table has it).</summary>
		public virtual Result LoadByID()
		{
			DBOperativeCollection ops = new DBOperativeCollection();
			foreach (PropertyMap property in Map.Properties.Where(p => p.ID))
			{
				object value = property.IsNavigation ? NavKey(property) : property.Property.GetValue(this);
				if (IsSet(value))
				{
					Term(ops, property.Name, value);
				}
			}
			// With no ID value set, no query runs and the result is NoDataFound.
			if (ops.Count == 0)
			{
				IsNoDataFound = true;
				return Result.NoDataFound;
			}
			if (Map.Deleted != null)
			{
				// Deleted rows are excluded when the table has a deleted flag.
				Term(ops, Map.Deleted.Name, 0);
			}
			return Load(ops);
		}

		public virtual Result Clear()
		{
			m_Values.Clear();
			IsNoDataFound = false;
			return Result.Success;
		}

		/// <summary>Inserts the component under a new key (the largest + 1, at least 2).</summary>
		public virtual Result Add()
		{
			ComponentMap map = Map;
			DataSet data;
			Result result = Provider.Query("SELECT MAX(" + map.KeyColumn + ") FROM INVENTORY." + map.Table, null, out data);
			if (!result.IsSuccess)
			{
				return result;
			}
			// A maximum of 41 gives 42; keys below 2 are never issued, keeping 1 for none.
			m_Values[map.Key.Name] = Math.Max(Converter.CastToInt(data.Tables[0].Rows[0][0]) + 1, 2);
			DBParameterCollection parameters = new DBParameterCollection();
			foreach (PropertyMap property in map.Properties.Where(p => !p.IsExpression))
			{
				// Parameters follow property order, matching the column list built from the same
				// filter below.
				parameters.Add(new DBParameter("@p" + parameters.Count, ColumnValue(property)));
			}
			string sql = "INSERT INTO INVENTORY." + map.Table + " (" + string.Join(", ", map.Properties.Where(p => !p.IsExpression).Select(p => p.Column))
				+ ") VALUES (" + string.Join(", ", parameters.Select(p => p.Name)) + ")";
			return Provider.Execute(sql, parameters) + SaveCollections();
		}

		public virtual Result Update()
		{
			ComponentMap map = Map;
			DBParameterCollection parameters = new DBParameterCollection();
			StringBuilder set = new StringBuilder();
			foreach (PropertyMap property in map.Properties.Where(p => p != map.Key && !p.IsExpression))
			{
				// A record pointed at by its ID fields (a requisition and line number typed in) is saved under the key they name.
				object value;
				m_Values.TryGetValue(property.Name, out value);
				if (property.IsNavigation && value is Component && Converter.CastToInt(((Component)value).PrimaryKey) <= 1) ((Component)value).LoadByID();
				set.Append(set.Length > 0 ? ", " : "").Append(property.Column + " = @p" + parameters.Count);
				parameters.Add(new DBParameter("@p" + parameters.Count, ColumnValue(property)));
			}
			// The key goes last, under its own name, for the WHERE clause.
			parameters.Add(new DBParameter("@key", PrimaryKey));
			return Provider.Execute("UPDATE INVENTORY." + map.Table + " SET " + set + " WHERE " + map.KeyColumn + " = @key", parameters) + SaveCollections();
		}

		/// <summary>With ProcessCollectionsRecursively, saves the collections held in properties.</summary>
		Result SaveCollections()
		{
			Result result = Result.Success;
			if (ProcessCollectionsRecursively)
			{
				foreach (object value in m_Values.Values.ToList())
				{
					// Only values that are both collections and components are saved.
					if (value is IComponentCollection && value is IComponent)
					{
						result += ((IComponent)value).Update();
					}
				}
			}
			return result;
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			// The fallback finds explicit interface implementations, whose names end in "." plus
			// the member name; First throws when neither exists.
			return type.GetProperty(name) ?? type.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance).First(p => p.Name.EndsWith("." + name));
		}

		public object GetProperty(string propertyPath)
		{
			object current = this;
			foreach (string name in propertyPath.Split('.'))
			{
				// A null anywhere along the path gives null.
				if (current == null)
				{
					return null;
				}
				current = FindProperty(current.GetType(), name).GetValue(current);
			}
			return current;
		}

		public Result SetProperty(string propertyPath, object value)
		{
			try
			{
				int dot = propertyPath.LastIndexOf('.');
				// A null owner throws here, and the catch returns it as a failed result.
				object owner = dot < 0 ? this : GetProperty(propertyPath.Substring(0, dot));
				PropertyInfo property = FindProperty(owner.GetType(), propertyPath.Substring(dot + 1));
				property.SetValue(owner, ConvertTo(value, property.PropertyType));
				return Result.Success;
			}
			catch (Exception ex)
			{
				return new Result(ex);
			}
		}

		public Result BeginTransaction(string name)
		{
			return Provider.BeginTransaction(name);
		}

		public Result CommitTransaction(string name)
		{
			return Provider.CommitTransaction(name);
		}

		public Result RollBackTransaction(string name)
		{
			return Provider.RollBackTransaction(name);
		}

		public Result RollBackTransaction()
		{
			return Provider.RollBackTransaction(null);
		}

		/// <summary>Rows of the moniker's table matching the where terms: the tables' columns plus a column per mapped property, named by the property.</summary>
		public static Result Search(string moniker, DBOperativeCollection wheres, bool distinct, out DataTable rows)
		{
			return Search(moniker, wheres, distinct, null, out rows);
		}

		/// <summary>As Search; with columns (property paths from the component, "StockInformation.Part.PartNumber", or a column of its table, "TRNTYPE")
		/// the rows hold just those, each named as given, navigations joined.</summary>
		public static Result Search(string moniker, DBOperativeCollection wheres, bool distinct, IList<string> columns, out DataTable rows)
		{
			rows = null;
			Type type = typeof(Component).Assembly.GetType(moniker);
			if (type == null)
			{
				return Result.Error("Unknown component " + moniker);
			}
			ComponentMap map = ComponentMap.For(type);
			Query query = new Query(map);
			string where = wheres == null ? string.Empty : query.Condition(wheres, Concatinator.And);
			// Paths containing a dot are resolved through joins; plain names are taken from the
			// root table. Each column is aliased by its given text, so the rows come back in the
			// order given.
			string selected = columns != null && columns.Count > 0
				? string.Join(", ", columns.Select(c => (c.Contains(".") ? query.Column(null, c) : query.Root + "." + c) + " AS \"" + c + "\""))
				: string.Join(", ", query.Tables.Select(t => t + ".*").Concat(map.Properties.Select(p => query.Column(null, map.Entity + "." + p.Name) + " AS " + p.Name)));
			DataSet data;
			Result result = Provider.Query(query.Select(selected, where, distinct), query.Parameters, out data);
			if (result.IsSuccess)
			{
				rows = data.Tables[0];
			}
			return result;
		}
	}

	/// <summary>
	/// A list of components of type T, loaded by the filter properties set on it (named like the item's properties)
	/// or by where terms; the component operations act on its items.
	/// </summary>
	public abstract class ComponentCollection<T> : Component, IComponentCollection, ICollection where T : Component
	{
		readonly List<T> m_Items = new List<T>();

		public int Count
		{
			get { return m_Items.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return m_Items; }
		}

		public void CopyTo(Array array, int index)
		{
			((ICollection)m_Items).CopyTo(array, index);
		}

		public IComponent this[int index]
		{
			get { return m_Items[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>Loads the items matching the filter properties that are set.</summary>
		public new Result Load()
		{
			ComponentMap item = ComponentMap.For(typeof(T));
			DBOperativeCollection ops = new DBOperativeCollection();
			// DeclaredOnly limits the filters to the concrete collection's own properties, leaving
			// out Count and the base members.
			foreach (PropertyInfo filter in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				object value = filter.GetValue(this);
				if (item.Find(filter.Name) != null && IsSetFilter(value))
				{
					ops.Add(new IDOperativeByCommonID(null, item.Entity + "." + filter.Name, ComparisonOperator.EqualTo, value));
				}
			}
			return Load(ops);
		}

		static bool IsSetFilter(object value)
		{
			// 0 or "" means no filter on that property.
			return value is string ? ((string)value).Length > 0 : Converter.CastToDouble(value) != 0;
		}

		/// <summary>Loads the items matching the where terms (common IDs of T).</summary>
		public new Result Load(DBOperativeCollection wheres)
		{
			// The list is cleared first, so a reload replaces the items rather than adding to
			// them.
			m_Items.Clear();
			Query query = new Query(ComponentMap.For(typeof(T)));
			string where = query.Condition(wheres, Concatinator.And);
			DataSet data;
			Result result = DataProvider.Current.Query(query.Select(query.Root + ".*", where, true) + " ORDER BY " + query.Root + "." + ComponentMap.For(typeof(T)).KeyColumn, query.Parameters, out data);
			IsNoDataFound = result.IsNoDataFound;
			// On failure the list stays empty.
			if (result.IsSuccess)
			{
				foreach (DataRow row in data.Tables[0].Rows)
				{
					T component = (T)Create(typeof(T));
					component.Fill(row);
					m_Items.Add(component);
				}
			}
			return result;
		}

		/// <summary>
		/// Both reload by the filter properties.
		/// </summary>
		public override Result LoadByKey()
		{
			return Load();
		}

		public override Result LoadByID()
		{
			return Load();
		}

		public override Result Clear()
		{
			m_Items.Clear();
			// base.Clear also drops the filter values.
			return base.Clear();
		}

		public override Result Add()
		{
			Result result = Result.Success;
			foreach (T component in m_Items)
			{
				result += component.Add();
			}
			return result;
		}

		/// <summary>Puts a component into the list; Update saves it with the others.</summary>
		public Result Add(IComponent component)
		{
			m_Items.Add((T)component);
			return Result.Success;
		}

		/// <summary>Takes a component out of the list (not from its table).</summary>
		public Result Remove(IComponent component)
		{
			m_Items.Remove((T)component);
			return Result.Success;
		}

		/// <summary>Saves the items: new ones (no key) are added.</summary>
		public override Result Update()
		{
			Result result = Result.Success;
			foreach (T component in m_Items)
			{
				// An item with a key above 0 is updated; any other is inserted.
				result += Converter.CastToInt(component.PrimaryKey) > 0 ? component.Update() : component.Add();
			}
			return result;
		}
	}
}
