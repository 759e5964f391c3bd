/*
 * Builds or updates Newtonsoft serializer settings with this library's defaults: ISO dates,
 * ignored reference loops, the camel-case contract resolver and the two UTC date converters, which
 * the options callback can turn off. The callback runs on a fresh options object before any
 * setting is applied. The override overload runs after the defaults, so its changes win.
 */
using System;
using Newtonsoft.Json;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration.Converters;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration.ContractResolvers;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration.Options;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration;

public static class DefaultJsonSerializerSettings
{
    #region Public static methods
    public static JsonSerializerSettings CreateDefaults(Action<ApplyDefaultSerializationOptions>? configure = null)
    {
        JsonSerializerSettings jsonSerializerSettings = new();
        ApplyDefaults(jsonSerializerSettings, configure);
        return jsonSerializerSettings;
    }
    public static JsonSerializerSettings CreateDefaults(Action<JsonSerializerSettings> overrideSettings, Action<ApplyDefaultSerializationOptions>? configure = null)
    {
        JsonSerializerSettings jsonSerializerSettings = CreateDefaults(configure);
        overrideSettings(jsonSerializerSettings);
        return jsonSerializerSettings;
    }
    /// <summary>
    /// Changes the given settings in place and replaces any existing contract resolver. Converters
    /// are appended, so applying this twice to one instance adds them twice.
    /// </summary>
    public static void ApplyDefaults(JsonSerializerSettings jsonSerializerSettings, Action<ApplyDefaultSerializationOptions>? configure = null)
    {
        ApplyDefaultSerializationOptions defaultOptions = new();
        configure?.Invoke(defaultOptions);

        jsonSerializerSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
        jsonSerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
        jsonSerializerSettings.ContractResolver = new DefaultJsonSerializerContractResolver();

        if (defaultOptions.UseUtcDateTime)
        {
            jsonSerializerSettings.Converters.Add(new UtcNullableDateTimeConverter());
            jsonSerializerSettings.Converters.Add(new UtcDateTimeConverter());
        }
    }
    #endregion
}
