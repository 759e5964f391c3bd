/*
 * Checks the host logging setup added by UseAldavoLabsLogger and the Refresh extension that acts
 * on Serilog's static logger.
 */
using System.Configuration;
using Aldavo.Labs.Services.Logger;
using Aldavo.Labs.Services.Logger.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Events;
using Xunit;

namespace Backend.Tests;

public class LoggerTests
{
    /// <summary>
    /// The in-memory entry always exists, with a null value when no connection string is given.
    /// </summary>
    private static IHost BuildHost(string environment, string? connectionString = null) => Host.CreateDefaultBuilder()
        .UseEnvironment(environment)
        .ConfigureAppConfiguration(configuration => configuration.AddInMemoryCollection(new Dictionary<string, string?> { ["ConnectionStrings:Logs"] = connectionString }))
        .UseAldavoLabsLogger("Logs", "Logs")
        .Build();

    [Fact]
    public void ProductionNeedsTheNamedConnectionString()
    {
        // Without the connection string, Production fails while the host is built and names the
        // missing entry in quotes. Development builds without it.
        ConfigurationErrorsException error = Assert.Throws<ConfigurationErrorsException>(() => BuildHost("Production"));

        Assert.Contains("'Logs'", error.Message);
        BuildHost("Development").Dispose();
    }

    private sealed class ForeignLogger : ILogger
    {
        public void Write(LogEvent logEvent)
        {
        }
    }

    [Fact]
    public void DefaultsLogFromDebugAndRefreshReplacesAForeignLogger()
    {
        Assert.True(Aldavo.Labs.Services.Logger.Configuration.GetDefaultConfiguration().CreateLogger().IsEnabled(LogEventLevel.Debug));

        // Log.Logger is process-wide, so the previous logger is restored in finally whatever the
        // assertions do.
        ILogger before = Log.Logger;
        try
        {
            Log.Logger = new ForeignLogger();
            // Refresh is called on a fresh instance, yet it replaces Log.Logger, so it acts on the
            // static logger and not on its receiver.
            new ForeignLogger().Refresh();

            Assert.IsType<Serilog.Core.Logger>(Log.Logger);
            ILogger refreshed = Log.Logger;
            // Once the static logger is already a Serilog Logger, Refresh keeps that same
            // instance.
            refreshed.Refresh();
            Assert.Same(refreshed, Log.Logger);
        }
        finally
        {
            Log.Logger = before;
        }
    }
}
