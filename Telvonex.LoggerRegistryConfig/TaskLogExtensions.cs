/*
 * Attaches a fault-only continuation that logs a task's first inner exception as an error,
 * optionally with a description.
 */
using System;
using System.Threading.Tasks;

namespace Telvonex.LoggerRegistryConfig
{
    public static class TaskLogExtensions
    {
        public static void LogError(this Task task, string description = null)
        {
            task.ContinueWith(a => { Log.Error(description == null ? "Task failed" : $"Task failed: {description}", a.Exception?.InnerException); },
                                         TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
