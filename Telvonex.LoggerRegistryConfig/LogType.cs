/*
 * Message levels passed to ILogWriter.Write: Info, Debug, Warn, Error.
 */
namespace Telvonex.LoggerRegistryConfig
{
    public enum LogType : int
    {
        Info = 0,
        Debug = 1,
        Warn = 2,
        Error = 3
    }
}
