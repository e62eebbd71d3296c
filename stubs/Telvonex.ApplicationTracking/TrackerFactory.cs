// Stand-in for the usage-tracking service client: the service can't be had here, so each event
// and exception that it gets is written to the log instead.
using System;
using System.Collections.Generic;
using System.Reflection;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.ApplicationTracking
{
    public static class TrackerFactory
    {
        public static bool Enabled { get; set; }

        /// <summary>
        /// Never null: callers track before or without Init.
        /// </summary>
        public static Tracker Instance { get; private set; } = new Tracker(string.Empty);

        public static void Init(string applicationId, string applicationName, string machineId, Assembly assembly, IDictionary<string, string> properties)
        {
            Instance = new Tracker(applicationName);
        }
    }

    public class Tracker
    {
        private readonly string applicationName;

        internal Tracker(string applicationName)
        {
            this.applicationName = applicationName;
        }

        public void TrackEvent(string eventName)
        {
            Log.Info("[{0}] Tracked event: {1}", applicationName, eventName);
        }

        public void TrackException(Exception exception, string description, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            Log.Error("[" + applicationName + "] Tracked exception: " + description, exception);
        }
    }
}
