/*
 * Writes DateTime values as UTC strings in a fixed format and reads parsed dates back as UTC.
 * Local values are converted before writing, while Utc and Unspecified values are formatted as
 * they are.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration.Converters;

internal class UtcDateTimeConverter : JsonConverter<DateTime>
{
    #region Private and protected fields
    private readonly string _serializationFormat;
    #endregion
    
    #region Constructors
    public UtcDateTimeConverter() : this(null)
    {
    }
    /// <summary>
    /// The default pattern has seven fractional digits, and T and Z are copied literally, so the
    /// suffix does not depend on the value's Kind.
    /// </summary>
    public UtcDateTimeConverter(string? serializationFormat) =>
        // Use default if null
        _serializationFormat = serializationFormat ?? "yyyy-MM-ddTHH:mm:ss.fffffffZ";
    #endregion
    
    #region Public and override methods
    public override void WriteJson(JsonWriter writer, DateTime value, Newtonsoft.Json.JsonSerializer serializer)
    {
        DateTime utcValue = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;
        writer.WriteValue(utcValue.ToString(_serializationFormat, CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Only a token the reader already parsed as DateTime is used, and any other value yields
    /// default(DateTime). ToUniversalTime treats Unspecified as local.
    /// </summary>
    public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer) =>
        reader.Value is DateTime dateTime ? dateTime.ToUniversalTime() : default;
    #endregion
}
