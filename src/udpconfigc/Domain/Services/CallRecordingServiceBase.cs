/*
 * Shared base for the call recording tools: it passes "host port" to ExternalToolService as the
 * argument text, and finds the install directory from the registry.
 * GetCallRecordingInstallationPath tries each product name in list order in the 32-bit Uninstall
 * area of HKLM. It returns the directory of the first product that has a readable UninstallString,
 * or null if none has one.
 */
using System;
using System.IO;
using com.priroza.udpconfigc.Services;
using Microsoft.Win32;

namespace com.priroza.udpconfigc.Domain.Services
{
  public class CallRecordingServiceBase : ExternalToolService
  {
    #region PROPERTIES
    #endregion

    #region CONSTRUCTION
    public CallRecordingServiceBase(string hostName, int port)
      : base(null, String.Format("{0} {1}", hostName, port))
    {
    }
    #endregion

    #region METHODS
    readonly string uninstallPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
    /// <summary>
    /// Searched in this order, and the first product found decides the directory.
    /// </summary>
    readonly string[] internalProductNames = new string[] {
      "BTEVR Lite4",
      "EyeSDN",
      "Micro BBR4",
      "BackOffice 4IP",
      "Aurall Office4",
      "PIST-ISDN-BRI USB4",
      "Voice Recording Service 4",
      "EyeSDN 4ACC4",
      "EyeSDN USB4",
      "RecallE14",
      "DataLOG@USB4",
      "EyeSDN SDK4",
      "EyeSDN USB4"
    };
    protected string GetCallRecordingInstallationPath()
    {
      string path = null;

      foreach (string productName in internalProductNames)
      {
        // Any exception for one product resets path to null, so the loop goes on to the next name.
        // A missing UninstallString is one case, since the Trim call then fails.
        try
        {
          // uninstall path does not depend on system architecture!
          RegistryKey uninstallKey = RegistryExtensions.OpenBaseKey(RegistryHive.LocalMachine, RegistryExtensions.RegistryHiveType.X86);
          if (uninstallKey != null)
          {
            RegistryKey key = uninstallKey.OpenSubKey(uninstallPath + productName);
            if (key != null)
            {
              Object rawPath = key.GetValue("UninstallString");
              key.Close();
              path = (string)(rawPath);
              path = Path.GetDirectoryName(path.Trim('"'));
            }
          }
        }
        catch (Exception)
        {
          path = null;
        }

        // if a product is found jump out of loop
        if (path != null)
          break;
      }
      return path;
    }
    #endregion
  }
}
