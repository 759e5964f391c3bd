/*
 * Builds the Serilog logger settings used both with and without a host. ConfigureSerilog returns a
 * delegate that adds enrichers to a LoggerConfiguration and then picks minimum levels and outputs
 * depending on whether the host environment is production. GetDefaultConfiguration invokes that
 * delegate with no host context, so it always takes the non-production branch.
 */
using System;
using System.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Enrichers;
using Serilog.Exceptions;
using Serilog.Exceptions.Core;
using Serilog.Events;
using Serilog.Extensions.Hosting;
using ConfigurationException = System.Configuration.ConfigurationErrorsException;

namespace Aldavo.Labs.Services.Logger;

public static class Configuration
{
    public static LoggerConfiguration GetDefaultConfiguration()
    {
        var configuration = new LoggerConfiguration();

        // Attach default configuration
        ConfigureSerilog(null).Invoke(configuration);

        return configuration;
    }

    /// <summary>
    /// A null context counts as non-production, because the null-conditional yields null, which
    /// fails the pattern match.
    /// </summary>
    internal static Action<LoggerConfiguration> ConfigureSerilog(HostBuilderContext? builderContext)
    {
        return configuration =>
        {
            // Try to enrich logs
            configuration.Enrich.With(new ClientIpEnricher(), new ClientAgentEnricher(), new ExceptionEnricher());
        
            // On production environment only informations and above are logged
            if (builderContext?.HostingEnvironment.IsProduction() is { } isProduction && isProduction)
            {
                configuration.MinimumLevel.Information();

                configuration.MinimumLevel.Override("Microsoft", LogEventLevel.Warning);
                configuration.MinimumLevel.Override("System", LogEventLevel.Warning);
            
                // Returning here skips log-context enrichment and the console sink, so production
                // events reach only sinks that callers add.
                return;
            }
            
            // On Debug and development environment
            configuration.Enrich.FromLogContext();
            configuration.MinimumLevel.Debug();

            // For example, a Debug event from a Microsoft source is dropped here, while a Debug
            // event from the application passes.
            configuration.MinimumLevel.Override("Microsoft", LogEventLevel.Information);
            configuration.MinimumLevel.Override("System", LogEventLevel.Information);

            // Write to console
            configuration.WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}");
        };
    }
}
