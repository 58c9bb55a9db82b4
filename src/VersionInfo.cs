/*
 * Exposes descriptive attributes of the entry assembly, read once by the static constructor, with
 * NUL and '@' characters removed. IsRestricted looks for an exact "r" among the comma-separated
 * configuration values.
 */
using System;
using System.Reflection;

namespace com.priroza {
	public static class VersionInfo {
		/// <summary>
		/// Null when there is no managed entry assembly; every attribute lookup then returns null.
		/// </summary>
		static Assembly assembly;

		static VersionInfo() {
			assembly = Assembly.GetEntryAssembly();
		}
		/// <summary>
		/// Each property requires its attribute to exist; when GetAssemblyAttribute returns null,
		/// the property throws.
		/// </summary>
		public static string Company { get { return GetAssemblyAttribute<AssemblyCompanyAttribute>(assembly).Company.Replace("\0", "").Replace("@", ""); } }
		public static string Copyright { get { return GetAssemblyAttribute<AssemblyCopyrightAttribute>(assembly).Copyright.Replace("\0", "").Replace("@", ""); } }
		public static string Description { get { return GetAssemblyAttribute<AssemblyDescriptionAttribute>(assembly).Description.Replace("\0", "").Replace("@", ""); } }
		public static string FileVersion { get { return GetAssemblyAttribute<AssemblyFileVersionAttribute>(assembly).Version.Replace("\0", "").Replace("@", ""); } }
		public static string Product { get { return GetAssemblyAttribute<AssemblyProductAttribute>(assembly).Product.Replace("\0", "").Replace("@", ""); } }
		public static string Configuration { get { return GetAssemblyAttribute<AssemblyConfigurationAttribute>(assembly).Configuration.Replace("\0", "").Replace("@", ""); } }

		public static bool IsRestricted {
			get {
				// "Release,r" splits into "Release" and "r", so the result is true; " r" with a
				// leading space does not match.
				foreach (string config in Configuration.Split(',')) {
					if (config == "r") {
						return true;	// r for restricted
					}
				}
				return false;
			}
		}

		public static T GetAssemblyAttribute<T>(Assembly assembly) where T : Attribute {
			T attribute = null;
			if (assembly != null) {
				object[] attributes = assembly.GetCustomAttributes(typeof(T), true);
				if ((attributes != null) && (attributes.Length > 0)) {
					attribute = (T)attributes[0];
				}
			}
			return attribute;
		}
	}
}
