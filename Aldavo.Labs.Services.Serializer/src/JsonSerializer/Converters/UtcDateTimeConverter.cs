/*
 * Writes DateTime values as UTC text in a fixed invariant-culture format and reads them back as
 * UTC.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Converters;

internal class UtcDateTimeConverter : JsonConverter<DateTime>
{
    private readonly string _serializationFormat;

    public UtcDateTimeConverter() : this(serializationFormat: null) { }
    public UtcDateTimeConverter(string? serializationFormat)
    {
        // Z is not a custom format specifier, so the default ends in a literal Z.
        _serializationFormat = serializationFormat ?? "yyyy-MM-ddTHH:mm:ss.fffffffZ";
    }
        
    public override void WriteJson(JsonWriter writer, DateTime value, Newtonsoft.Json.JsonSerializer serializer)
    {
        // Only Local values are shifted, so Unspecified values are written unchanged yet still get
        // the Z suffix.
        writer.WriteValue(
            (value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value)
               .ToString(_serializationFormat, CultureInfo.InvariantCulture));
    }

    public override DateTime ReadJson(
        JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
        // Only a token the reader already parsed as a DateTime is used, and anything else returns
        // DateTime.MinValue.
        if (reader.Value is DateTime dateTimeValue)
            return dateTimeValue.ToUniversalTime();

        return default;
    }
}
