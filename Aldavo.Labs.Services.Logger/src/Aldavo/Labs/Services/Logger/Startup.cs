using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Aldavo.Labs.Services.Logger.Extensions;
using Serilog;
using ConfigurationException = System.Configuration.ConfigurationErrorsException;

namespace Aldavo.Labs.Services.Logger;

/// <summary>
/// Every overload funnels into the four-argument one; passing null for connectionName or
/// extendConfiguration turns those features off.
/// </summary>
public static class Startup
{
    /// <summary>
    /// Configure an appliaction builder for logging inside your microsoft aspnet core application
    /// </summary>
    /// <param name="hostBuilder">Current host builder</param>
    /// <returns>Current applicaiton builder</returns>
    public static IHostBuilder UseAldavoLabsLogger(this IHostBuilder hostBuilder)
        => UseAldavoLabsLogger(hostBuilder, null, null, null);

    /// <summary>
    /// Configure an appliaction builder for logging inside your microsoft aspnet core application
    /// </summary>
    /// <param name="hostBuilder">Current host builder</param>
    /// <param name="connectionName">Name of the connection string for Microsoft SqlServer Database</param>
    /// <param name="tableName">Log table name for Microsoft SqlServer Database</param>
    /// <returns>Current applicaiton builder</returns>
    public static IHostBuilder UseAldavoLabsLogger(this IHostBuilder hostBuilder, string? connectionName, string? tableName)
        => UseAldavoLabsLogger(hostBuilder, connectionName, tableName, null);

    /// <summary>
    /// Configure an appliaction builder for logging inside your microsoft aspnet core application
    /// </summary>
    /// <param name="hostBuilder">Current host builder</param>
    /// <returns>Current applicaiton builder</returns>
    public static IHostBuilder UseAldavoLabsLogger(this IHostBuilder hostBuilder, Action<HostBuilderContext, LoggerConfiguration>? extendConfiguration)
        => UseAldavoLabsLogger(hostBuilder, null, null, extendConfiguration);

    /// <summary>
    /// Configure an appliaction builder for logging inside your microsoft aspnet core application
    /// </summary>
    /// <param name="hostBuilder">Current host builder</param>
    /// <param name="connectionName">Name of the connection string for Microsoft SqlServer Database</param>
    /// <param name="tableName">Log table name for Microsoft SqlServer Database</param>
    /// <returns>Current applicaiton builder</returns>
    public static IHostBuilder UseAldavoLabsLogger(this IHostBuilder hostBuilder, string? connectionName, string? tableName, Action<HostBuilderContext, LoggerConfiguration>? extendConfiguration)
    {
        // The callback runs when the host builds, so a bad connection name surfaces only at build
        // time, not when this method is called.
        hostBuilder.UseSerilog((context, configuration) =>
        {
            // Merge default configuration with a new one
            Configuration.ConfigureSerilog(context).Invoke(configuration);

            // Attach Microsoft sql server configuration only if we are in a production environment
            // and a connection string is provided
            if (!string.IsNullOrEmpty(connectionName) && context.HostingEnvironment.IsProduction())
            {
                // Try to receive the connection string
                if (context.Configuration.GetConnectionString(connectionName) is not { } connectionString || string.IsNullOrEmpty(connectionString))
                {
                    // Thrown when the named connection string is absent or empty, failing host
                    // startup rather than silently dropping database logging.
                    throw new ConfigurationException($"[ Aldavo.Labs.Services.Logger - UseAldavoLabsLogger ] : Invalid ConnectionName '{connectionName}'");
                }
                
                // Attach Microsoft SqlServer Configuration
                configuration.AttachMsSqlSinkConfiguration(connectionString, tableName);
            }

            // Call extend configuration
            extendConfiguration?.Invoke(context, configuration);
        });

        // Returns the same builder so calls can be chained; the logger itself is set up later
        // through UseSerilog.
        return hostBuilder;
    }
}
