/*
 * Nullable counterpart of the UTC DateTime converter. Null is written as a JSON null, other values
 * are converted from local time and formatted with the same default pattern, and reading returns
 * null unless the reader produced a DateTime.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration.Converters;

internal class UtcNullableDateTimeConverter : JsonConverter<DateTime?>
{
    #region Private and protected fields
    private readonly string _serializationFormat;
    #endregion
    
    #region Constructors
    public UtcNullableDateTimeConverter() : this(null)
    {
    }
    public UtcNullableDateTimeConverter(string? serializationFormat) =>
        // Use default if null
        _serializationFormat = serializationFormat ?? "yyyy-MM-ddTHH:mm:ss.fffffffZ";
    #endregion
    
    #region Public and override methods
    public override void WriteJson(JsonWriter writer, DateTime? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        // Casting null to string? picks the WriteValue overload that emits a JSON null token.
        if (value is null)
            writer.WriteValue((string?)null);
        else
        {
            DateTime utcValue = value.Value.Kind == DateTimeKind.Local ? value.Value.ToUniversalTime() : value.Value;
            writer.WriteValue(utcValue.ToString(_serializationFormat, CultureInfo.InvariantCulture));
        }
    }
    /// <summary>
    /// A string the reader did not parse as a date yields null rather than an error. Parsed values
    /// of Unspecified kind are treated as local.
    /// </summary>
    public override DateTime? ReadJson(JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer) =>
        reader.Value switch
        {
            DateTime dateTime => dateTime.ToUniversalTime(),
            _ => null
        };
    #endregion
}
