/*
 * Init sets up file logging and then usage tracking, each inside its own try so a failure in one
 * does not stop the other. A logging failure can only go to Trace, while a tracking failure is
 * written to the log. Tracking is identified by the processor ID of the first CPU that WMI
 * reports.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;

namespace Telvonex.QRManager.Tasks.Handler
{
  public class LoggingHandler
  {
    /// <summary>
    /// Each read creates any missing levels of this path under the common application data folder
    /// and returns the directory.
    /// </summary>
    private static DirectoryInfo ComponentsLogDirectory
    {
      get
      {
        DirectoryInfo directoryInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        return directoryInfo.CreateSubdirectory("Telvonex Communications\\Components\\DebugLogs");
      }
    }

    public void Init()
    {
      try
      {
        Log.Init(string.Empty, string.Empty);
        Log.Settings = new LogSettings(LoggingHandler.ComponentsLogDirectory.FullName + "\\QRManager.log", true);
        Log.Debug("Logging initialized");
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Logging initialization failed: " + ex);
      }

      try
      {
        TrackerFactory.Enabled = true;
        // One of two tracking app IDs is picked by whether the user's domain name begins with
        // "TELVONEX".
        TrackerFactory.Init(Environment.UserDomainName.StartsWith("TELVONEX")
          ? "<TRACKING_APP_ID_INTERNAL>"
          : "<TRACKING_APP_ID>", "QR",
          GetCpuIdentification(),
          Assembly.GetExecutingAssembly(), null);
        TrackerFactory.Instance.TrackEvent("Session Started");
      }
      catch (Exception exception)
      {
        Log.Error("Failed to initialize tracking", exception);
      }
    }

    /// <summary>
    /// Takes the processorID of the first win32_processor instance and stops there. With no
    /// instances the result is empty, and a missing value throws, which the catch in Init logs.
    /// </summary>
    private string GetCpuIdentification()
    {
      string cpuInfo = string.Empty;
      using var managementClass = new ManagementClass("win32_processor");
      using var instances = managementClass.GetInstances();
      foreach (var o in instances)
      {
        using var managementObject = (ManagementObject)o;
        if (cpuInfo == string.Empty)
        {
          cpuInfo = managementObject.Properties["processorID"].Value.ToString();
          break;
        }
      }
      return cpuInfo;
    }
  }
}
