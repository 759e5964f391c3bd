using Aldavo.Labs.Services.Serializer.JsonSerializer.Contract;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Converters;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Options;

public partial class JsonSerializerServiceOptions
{
    /// <summary>
    /// The full settings we're using for the service.
    /// </summary>
    public JsonSerializerSettings SerializerSettings
    {
        // A new settings object is built on every read, so converters and callbacks run once per
        // serializer call and nothing is shared between calls.
        get
        {
            var settings = new JsonSerializerSettings();
            return Configure(settings);
        }
    }

    /// <summary>
    /// Applies this service's defaults to the given settings and returns the same instance.
    /// </summary>
    public JsonSerializerSettings Configure(JsonSerializerSettings settings)
    {
        // Set the default configuration the Json serializer should use
        settings.DateFormatHandling  = DateFormatHandling.IsoDateFormat;
        // Cyclic references are skipped rather than throwing.
        settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
        settings.ContractResolver = new PropertyContractResolver();

        // - Date time serializer
        if (UseUtcDateTimeConverter)
        {
            // Both converters are needed because DateTime and DateTime? are matched separately by
            // the generic converters.
            settings.Converters.Add(new UtcDateTimeConverter(UtcDateTimeSerializationFormat));
            settings.Converters.Add(new UtcNullableDateTimeConverter(UtcDateTimeSerializationFormat));
        }

        // - Flag enum converter
        if (UseFlagEnumToArrayConverter)
            settings.Converters.Add(new FlagsEnumToArrayConverter());
            
        // - String enum
        if (UseStringEnumConverter)
            settings.Converters.Add(new StringEnumConverter(StringEnumConverterNamingStrategy, true));

        // Allow for additional configuration to be done from inside the generated project
        ConfigureSerializerSettings?.Invoke(settings);
        // The user callback runs last, so it can override any default set above.
        return settings;
    }

    /// <summary>
    /// Creates a shallow copy of the current options.
    /// </summary>
    public JsonSerializerServiceOptions Clone() => (JsonSerializerServiceOptions)MemberwiseClone();
}
