/*
 * Nullable counterpart of the UTC DateTime converter: it uses the same format and the same
 * Local-to-UTC shift, and JSON null round-trips as null.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Converters;

internal class UtcNullableDateTimeConverter : JsonConverter<DateTime?>
{
    private readonly string _serializationFormat;

    public UtcNullableDateTimeConverter() : this(serializationFormat: null) { }
    public UtcNullableDateTimeConverter(string? serializationFormat)
    {
        _serializationFormat = serializationFormat ?? "yyyy-MM-ddTHH:mm:ss.fffffffZ";
    }
        
    public override void WriteJson(JsonWriter writer, DateTime? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        // A null value is written as a JSON null token.
        if (value is null)
            writer.WriteValue(value);

        else
            writer.WriteValue(
                (value.Value.Kind == DateTimeKind.Local ? value.Value.ToUniversalTime() : value.Value)
                   .ToString(_serializationFormat, CultureInfo.InvariantCulture));
    }
        
    public override DateTime? ReadJson(
        JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
        // ToUniversalTime treats an Unspecified value as local time, so it may shift it by the
        // machine's offset, and non-DateTime tokens give null.
        if (reader.Value is DateTime dateTimeValue)
            return dateTimeValue.ToUniversalTime();

        return null;
    }
}
