/*
 * Holds shared static values: a backslash separator, a company name, and two folder paths rebuilt
 * on every read, one under the user's application data and one for the running assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace com.priroza
{
  public class Constants
  {
    public static readonly char NetDirectorySeparatorChar = '\\';
    public static readonly string CompanyName = "OfficeMaster";
    public static string CompanyApplicationDataFolder
    {
      get
      { 
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyName);
      }
    }
    public static string AssemblyFolder
    {
      get
      {
        // CodeBase is a URI, so its path comes back escaped; unescaping turns, for example, %20
        // back into a space before the directory part is taken.
        UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
        return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
      }
    }
  }
}
