using System;
using Microsoft.Data.SqlClient;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.MSSqlServer;

namespace Aldavo.Labs.Services.Logger.Extensions;

/// <summary>
/// Database sink used only from production startup, where it records warnings and above.
/// </summary>
internal static class MsSqlSinkConfiguration
{
    /// <summary>
    /// Merge the configuration with Microsoft SQLServer configuration to store logs (When in production)
    /// </summary>
    /// <param name="loggerConfiguration">Current serilog logger configuration</param>
    /// <param name="connectionString">Connection string to the sql server</param>
    /// <param name="tableName">Table name where to store informations</param>
    /// <returns>The original logger configuration - Used for fluent apis</returns>
    /// <exception cref="ArgumentNullException">Barely an exception is thrown here. This function require a connection strings and a tablename argument</exception>
    internal static LoggerConfiguration AttachMsSqlSinkConfiguration(this LoggerConfiguration loggerConfiguration, [System.Diagnostics.CodeAnalysis.NotNull] string? connectionString, [System.Diagnostics.CodeAnalysis.NotNull] string? tableName)
    {
        // Validate that connection string is not null or empty string
        if (string.IsNullOrEmpty(connectionString))
        {
            // A connection name that resolves to an empty value is caught earlier in startup; this
            // guard covers other callers.
            throw new ArgumentNullException(nameof(connectionString), "ConnectionString for Microsoft SQLServer Log is null or empty.");
        }
        
        // Validate that tableName is not null or empty string
        if (string.IsNullOrEmpty(tableName))
        {
            // A null tableName passed to the two-argument startup overload with a valid connection
            // name reaches here and throws during host build.
            throw new ArgumentNullException(nameof(tableName), "Table name for Microsoft SQLServer Log is null or empty.");
        }
        
        // Sql Connection string builder
        var sqlConnectionString = new SqlConnectionStringBuilder(connectionString).ToString();
        
        // Serilog Sink configuration for Microsoft SQLServer
        var columnOptions = new ColumnOptions
        {
            DisableTriggers = true,
            Level =
            {
                ColumnName = "Severity"
            },
            LogEvent =
            {
                ExcludeAdditionalProperties = true,
                ExcludeStandardColumns = true,
            }
        };
        
        // Stores the whole event as a LogEvent column, and drops the template and properties
        // columns so the data is not kept twice.
        columnOptions.Store.Add(StandardColumn.LogEvent);
        columnOptions.Store.Remove(StandardColumn.MessageTemplate);
        columnOptions.Store.Remove(StandardColumn.Properties);
        
        // AutoCreateSqlTable makes the sink create the table on first use if it is missing, so the
        // login needs rights to create tables.
        var msSqlSinkOptions = new MSSqlServerSinkOptions
        {
            TableName = tableName,
            AutoCreateSqlTable = true
        };
        
        // Write To MS Sql
        loggerConfiguration.WriteTo.MSSqlServer(
            sqlConnectionString,
            msSqlSinkOptions,
            restrictedToMinimumLevel: LogEventLevel.Warning,
            columnOptions: columnOptions
        );
        
        // Returned for fluent chaining; the sink was added to this same configuration object.
        return loggerConfiguration;
    }
}
