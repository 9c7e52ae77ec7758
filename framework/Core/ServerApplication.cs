using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.ResourceUsage;

namespace Welririx.Core
{
	/// <summary>Process-wide services: components by moniker, server time, application folder, strings and configuration.</summary>
	public static class ServerApplication
	{
		static string s_Root;

		/// <summary>Physical folder of the web application (set by the host when running without IIS).</summary>
		public static string Path
		{
			get { return s_Root ?? HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory; }
		}

		internal static void SetRoot(string root)
		{
			s_Root = root;
		}

		/// <summary>Physical path of an application path ("~/Inventory/x.aspx").</summary>
		internal static string MapPath(string virtualPath)
		{
			if (s_Root == null && HostingEnvironment.IsHosted)
			{
				return HostingEnvironment.MapPath(virtualPath);
			}
			string relative = virtualPath.TrimStart('~').TrimStart('/').Replace('/', System.IO.Path.DirectorySeparatorChar);
			return System.IO.Path.Combine(Path, relative);
		}

		/// <summary>The class named by a moniker (its full name): in this assembly, else in another loaded one.</summary>
		internal static Type FindType(string moniker)
		{
			return typeof(ServerApplication).Assembly.GetType(moniker)
				?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(moniker)).FirstOrDefault(t => t != null);
		}

		public static object NewComponent(string moniker, IComponent parent, AccessControl.User user)
		{
			Type type = FindType(moniker);
			return type == null ? null : Activator.CreateInstance(type);
		}

		public static object NewComponent(string moniker, AccessControl.User user)
		{
			return NewComponent(moniker, null, user);
		}

		internal static T NewComponent<T>()
		{
			Type type = typeof(ServerApplication).Assembly.GetTypes().FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
			return type == null ? default(T) : (T)Activator.CreateInstance(type);
		}

		public static DateTime GetDateNow()
		{
			return DateTime.Now;
		}

		/// <summary>Localized strings of an applet class.</summary>
		public static class Strings
		{
			public static string LoadLocalString(string resourceId, object owner)
			{
				string text;
				LocalStrings.Load(owner.GetType(), resourceId, out text);
				return text;
			}
		}

		/// <summary>Named configuration objects.</summary>
		public static class ConfigContext
		{
			public static object GetConfig(string name)
			{
				return name == "ResourceUsage" ? new ResourceUsageConfig() : null;
			}
		}
	}

	/// <summary>Maps string keys ("C_PARTCATALOG") to component monikers.</summary>
	public class AppLocalizer
	{
		static readonly AppLocalizer s_Instance = new AppLocalizer();

		public static AppLocalizer Instance { get { return s_Instance; } }

		/// <summary>"C_PARTCATALOG" -> the full name of the component class named PartCatalog.</summary>
		public string GetStringConversion(string key)
		{
			string name = key.StartsWith("C_") ? key.Substring(2) : key;
			Type type = typeof(AppLocalizer).Assembly.GetTypes().FirstOrDefault(t => typeof(IComponent).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract
				&& string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
			return type == null ? key : type.FullName;
		}
	}

	/// <summary>HTML helpers.</summary>
	public static class HtmlUtils
	{
		/// <summary>Plain text of HTML: tags dropped, line breaks kept, entities decoded.</summary>
		public static string ExtractHtmlText(string html)
		{
			if (string.IsNullOrEmpty(html)) return string.Empty;
			string text = Regex.Replace(html, @"<\s*(br|/p|/div)\s*/?>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", string.Empty);
			return HttpUtility.HtmlDecode(text).Trim();
		}
	}
}
