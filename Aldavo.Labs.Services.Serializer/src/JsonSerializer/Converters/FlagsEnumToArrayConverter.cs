/*
 * Converts [Flags] enums to and from JSON arrays of member names instead of one comma-separated
 * string. WriteJson splits the enum's text into quoted names, ReadJson ORs each parsed name back
 * into a number, and CanConvert limits use to flags enums, also when wrapped in Nullable.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Converters;

internal class FlagsEnumToArrayConverter : JsonConverter
{
    public const string EmptyFlags = "[]";



    public override void WriteJson(JsonWriter writer, object? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        // A null value has no text and is written as an empty array.
        var enumValue = value?.ToString();
        if (string.IsNullOrEmpty(enumValue))
        {
            writer.WriteRawValue(EmptyFlags);
            return;
        }

        // Enum.ToString joins set flags with ", ", so Read|Write becomes "Read, Write" and is
        // written as ["Read", "Write"].
        var enumNames = enumValue
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(static s => "\"" + s + "\"");

        writer.WriteRawValue("[" + string.Join(", ", enumNames) + "]");
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
        var flags = 0;
        // Any token other than an array, such as a number or null, yields 0.
        if (reader.TokenType != JsonToken.StartArray)
            return flags;

        reader.Read();
        while (reader.TokenType != JsonToken.EndArray)
        {
            var rawValue = reader.Value?.ToString();
            // Names match case-insensitively, and empty or unknown entries are skipped instead of
            // failing.
            if (!string.IsNullOrEmpty(rawValue) &&
                Enum.TryParse(objectType, rawValue, true, out var result) &&
                result is not null)
            {
                // Flags are OR-ed, so a repeated name or a combined name beside one of its parts
                // counts once; e.g. Read=1 given twice stays 1.
                flags |= (int)result;
            }

            reader.Read();
        }

        return flags;
    }

    public override bool CanConvert(Type objectType)
    {
        // Unwraps Nullable<T> so nullable flags properties use this converter too.
        var conversionType = objectType.IsGenericType && (objectType.GetGenericTypeDefinition() == typeof(Nullable<>))
            ? Nullable.GetUnderlyingType(objectType)
            : objectType;

        return conversionType != null && conversionType.IsEnum && conversionType.GetCustomAttribute<FlagsAttribute>() != null;
    }
}
