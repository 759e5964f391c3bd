/*
 * Serializes and deserializes with Newtonsoft.Json using per-call settings. Each call clones the
 * injected options, lets the caller's configure delegate change that copy, then builds new
 * settings from it, so the shared options stay untouched. The Try methods wrap the throwing ones
 * and turn any exception into false.
 */
using System.Diagnostics.CodeAnalysis;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Options;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer;

public class JsonSerializer : IJsonSerializer
{
    private readonly JsonSerializerServiceOptions _serviceOptions;

    public JsonSerializer(JsonSerializerServiceOptions serviceOptions)
    {
        _serviceOptions = serviceOptions;
    }

    /// <inheritdoc />
    public string Serialize<T>(
        T deserializedObject, Action<JsonSerializerServiceOptions>? configure = null)
    {
        // The copy is shallow, so configure may reassign properties freely, but mutating a shared
        // object such as the enum naming strategy affects every later call.
        var options = _serviceOptions.Clone();
        configure?.Invoke(options);

        return Newtonsoft.Json.JsonConvert.SerializeObject(
            deserializedObject,
            options.BeautifySerialization ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None,
            options.SerializerSettings);
    }

    /// <inheritdoc />
    public bool TrySerialize<T>(
        T deserializedObject, [NotNullWhen(true)] out string? serializedString, Action<JsonSerializerServiceOptions>? configure = null)
    {
        try {
            serializedString = Serialize(deserializedObject, configure);
            return true;

        } catch {
            // Null is assigned before returning because the out parameter must be set on every
            // path.
            serializedString = null;
            return false;
        }
    }

    /// <inheritdoc />
    public T? Deserialize<T>(
        string serializedString, Action<JsonSerializerServiceOptions>? configure = null)
    {
        var options = _serviceOptions.Clone();
        configure?.Invoke(options);

        return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(
            serializedString,
            options.SerializerSettings);
    }

    /// <inheritdoc />
    public bool TryDeserialize<T>(
        string serializedString, [NotNullWhen(true)] out T? deserializedObject, Action<JsonSerializerServiceOptions>? configure = null)
    {
        try {
            deserializedObject = Deserialize<T>(serializedString, configure);
            // The input "null" deserializes without error but still reports false.
            return deserializedObject is not null;

        } catch {
            deserializedObject = default;
            return false;
        }
    }
}
