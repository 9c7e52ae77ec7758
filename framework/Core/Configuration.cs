/*
 * Resolves applet strings by walking an owner type and then its base classes. Each type's
 * namespace is mapped to a web folder, and a cache guarded by a lock reads that folder's
 * Strings/<ClassName>.xml. A file that is missing is cached as null, so it is never probed again.
 * XMLConfigSource opens an XML file and hands the caller a reader that is still open and sits
 * inside the first element with the wanted name. The resource usage classes read a costing method
 * from appSettings, defaulting to "Auto Record".
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;

namespace Welririx.Core
{
	/// <summary>Reads applet strings: web/&lt;PagePath&gt;/Strings/&lt;ClassName&gt;.xml, falling back to the base classes' files.</summary>
	internal static class LocalStrings
	{
		static readonly Dictionary<string, Dictionary<string, string>> s_Files = new Dictionary<string, Dictionary<string, string>>();

		internal static string PagePath(Type type)
		{
			string ns = type.Namespace ?? string.Empty;
			// Strips the root namespace, so "Welririx.Inventory.Parts" becomes
			// "~/Inventory/Parts"; a type with no namespace gives "~/".
			if (ns.StartsWith("Welririx.")) ns = ns.Substring("Welririx.".Length);
			return "~/" + ns.Replace('.', '/');
		}

		internal static Result Load(Type owner, string resourceId, out string text, params object[] args)
		{
			// The walk stops before object, so a derived class's file wins and each base class
			// only fills ids the derived one lacks.
			for (Type type = owner; type != null && type != typeof(object); type = type.BaseType)
			{
				string file = ServerApplication.MapPath(PagePath(type) + "/Strings/" + type.Name + ".xml");
				Dictionary<string, string> strings = Read(file);
				if (strings != null && strings.TryGetValue(resourceId, out text))
				{
					// Formatting happens only when arguments are passed, so braces in a string
					// loaded without arguments are returned untouched.
					if (args != null && args.Length > 0) text = string.Format(text, args);
					return Result.Success;
				}
			}
			// On a miss the id itself becomes the text, which lets callers that ignore the Result
			// still show something.
			text = resourceId;
			return Result.Error("String '" + resourceId + "' not found for " + owner.Name + ".");
		}

		static Dictionary<string, string> Read(string file)
		{
			lock (s_Files)
			{
				Dictionary<string, string> strings;
				// A cached null from an earlier missing file also returns here, so File.Exists
				// runs once per path.
				if (s_Files.TryGetValue(file, out strings)) return strings;
				if (File.Exists(file))
				{
					strings = new Dictionary<string, string>();
					XmlDocument doc = new XmlDocument();
					doc.Load(file);
					foreach (XmlElement e in doc.SelectNodes("/strings/string"))
					{
						// A repeated id keeps its last text, and an element without an id
						// attribute is stored under the empty key.
						strings[e.GetAttribute("id")] = e.InnerText;
					}
				}
				s_Files[file] = strings;
				return strings;
			}
		}
	}
}

namespace Welririx.Core.Configuration
{
	/// <summary>An XML configuration file read node by node.</summary>
	[Serializable]
	public class XMLConfigSource
	{
		string m_FileName;

		/// <summary>Path of the XML file; '\\' and '/' become the platform separator.</summary>
		public string FileName
		{
			get { return m_FileName; }
			set { m_FileName = value == null ? null : value.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar); }
		}

		/// <summary>Positions a reader on the first child of the first element named nodeName (white space skipped); the caller reads the children up to its end.</summary>
		protected Result FindNode(out XmlTextReader reader, string nodeName)
		{
			reader = null;
			if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
			{
				return Result.Error("Configuration file " + FileName + " not found.");
			}
			XmlTextReader xml = new XmlTextReader(FileName) { WhitespaceHandling = WhitespaceHandling.None };
			try
			{
				while (xml.Read())
				{
					if (xml.NodeType == XmlNodeType.Element && xml.Name == nodeName)
					{
						// With white space skipped, this steps onto the element's first child; the
						// reader is left open and the caller must close it.
						xml.Read();
						reader = xml;
						return Result.Success;
					}
				}
			}
			catch (XmlException ex)
			{
				xml.Close();
				return new Result(-1, ResultSeverity.Error, ex.Message, ex);
			}
			xml.Close();
			// Reaching the end without a match gives NoDataFound and leaves reader null.
			return Result.NoDataFound;
		}
	}
}

namespace Welririx.Core.ConfigurationNew.Derived.ResourceUsage
{
	/// <summary>Resource usage settings: costing method per cost target, from appSettings "ResourceUsage.&lt;Section&gt;.CostingMethod".</summary>
	public class ResourceUsageConfig
	{
		readonly ResourceUsageSections m_Config = new ResourceUsageSections();

		public ResourceUsageSections Config { get { return m_Config; } }
	}

	public class ResourceUsageSections
	{
		public ResourceUsageSection GetSectionWorkOrder() { return new ResourceUsageSection("WorkOrder"); }
		public ResourceUsageSection GetSectionGroupProject() { return new ResourceUsageSection("GroupProject"); }
		public ResourceUsageSection GetSectionServiceRequest() { return new ResourceUsageSection("ServiceRequest"); }
	}

	public class ResourceUsageSection
	{
		readonly CostingMethodElement m_CostingMethod;

		internal ResourceUsageSection(string name)
		{
			// Each GetSection call builds a new section, so appSettings is read again every time.
			m_CostingMethod = new CostingMethodElement(ConfigurationManager.AppSettings["ResourceUsage." + name + ".CostingMethod"] ?? "Auto Record");
		}

		public CostingMethodElement CostingMethod { get { return m_CostingMethod; } }
	}

	public class CostingMethodElement
	{
		internal CostingMethodElement(string type)
		{
			Type = type;
		}

		public string Type { get; private set; }
	}
}
