/*
 * Keeps one applet's business components by string id. A later Add under the same id replaces the
 * earlier component, and lookups give null for an unknown or null id.
 */
using System.Collections.Generic;
using Welririx.Core;

namespace Welririx.Core.Business
{
	/// <summary>An applet's business components by id; kept in the session with the applet's state.</summary>
	public class ComponentList
	{
		readonly Dictionary<string, IComponent> m_Items = new Dictionary<string, IComponent>();

		public IComponent GetByID(string id)
		{
			IComponent component;
			return id != null && m_Items.TryGetValue(id, out component) ? component : null;
		}

		public T GetById<T>(string id)
		{
			return (T)GetByID(id);
		}

		public Result Add(object component, string id)
		{
			IComponent item = component as IComponent;
			if (item == null) return Result.Error("'" + id + "' is not a component.");
			// An existing entry with this id is overwritten, not duplicated.
			m_Items[id] = item;
			return Result.Success;
		}

		public Result Add(string moniker, string id)
		{
			object component = ServerApplication.NewComponent(moniker, null, null);
			// ServerApplication.NewComponent gives null when no class has this moniker, so that
			// case returns an error and nothing is stored.
			return component == null ? Result.Error("No component class " + moniker + ".") : Add(component, id);
		}

		public object this[string id]
		{
			// The Result of Add is dropped here, so assigning a value that is not an IComponent
			// leaves the list unchanged.
			set { Add(value, id); }
		}

		public Result Clear()
		{
			m_Items.Clear();
			return Result.Success;
		}
	}
}
