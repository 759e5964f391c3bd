using Serilog;

namespace Aldavo.Labs.Services.Logger.Extensions;

public static class SerilogExtensions
{
    /// <summary>
    /// Refresh a logger instance. 
    /// </summary>
    /// <param name="logger">Current logger instance</param>
    public static void Refresh(this ILogger logger)
    {
        // A Serilog logger is left as it is; only another ILogger implementation causes the global
        // logger to be rebuilt.
        if (logger is null or Serilog.Core.Logger)
        {
            return;
        }

        // Replaces the global logger with the development defaults, including console output.
        Log.Logger = Configuration.GetDefaultConfiguration().CreateLogger();
    }
}
