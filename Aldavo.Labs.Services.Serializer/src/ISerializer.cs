using System.Diagnostics.CodeAnalysis;

namespace Aldavo.Labs.Services.Serializer;

/// <summary>
/// A serializer contract, generic over the options type that callers can adjust for each call
/// through the configure callback.
/// </summary>
public interface ISerializer<TOptions>
{
    /// <summary>
    /// Service methods to serialize a class object to a serialized string, that can be consumed by other sources.
    /// </summary>
    /// <param name="deserializedObject">The class object that should be serialized to a string.</param>
    /// <param name="configure">Additional methods to use in order to configure the serializer options, before serializing the value.</param>
    /// <typeparam name="T">The object type which should be serialized</typeparam>
    /// <returns>The serialized result as a new fresh string object</returns>
    public string Serialize<T>(T deserializedObject, Action<TOptions>? configure = null);

    /// <summary>
    /// Service methods to serialize a class object to a serialized string, that can be consumed by other sources. Unlike
    /// the default <see cref="Serialize{T}"/> methods, this method will not throw any exceptions if the serializer was unable to
    /// properly serialize the value. Instead, it will return <code>FALSE</code> value.
    /// </summary>
    /// <param name="deserializedObject"></param>
    /// <param name="serializedString"></param>
    /// <param name="configure">Additional methods to use in order to configure the serializer options, before serializing the value.</param>
    /// <typeparam name="T">The object type which should be serialized</typeparam>
    /// <returns><code>TRUE</code> if the serializer was able to successfully serialize the value; otherwise <code>FALSE</code></returns>
    public bool TrySerialize<T>(T deserializedObject, [NotNullWhen(true)] out string? serializedString, Action<TOptions>? configure = null);
        
        
    /// <summary>
    /// Service methods to serialize a string into a class object.
    /// </summary>
    /// <param name="serializedString">The string which should be serialized.</param>
    /// <param name="configure">Additional methods to use in order to configure the serializer options, before deserializing the string.</param>
    /// <typeparam name="T">The object type the serializer should return a result as.</typeparam>
    /// <returns>The deserialized class object</returns>
    public T? Deserialize<T>(string serializedString, Action<TOptions>? configure = null);

    /// <summary>
    /// Service methods to serialize a string into a class object. Unlike the default <see cref="Deserialize{T}"/> methods,
    /// this method will not throw any exceptions if the serializer was unable to properly serialize the value. Instead,
    /// it will return <code>FALSE</code> value.
    /// </summary>
    /// <param name="serializedString"></param>
    /// <param name="deserializedObject"></param>
    /// <param name="configure">Additional methods to use in order to configure the serializer options, before deserializing the string.</param>
    /// <typeparam name="T">The object type the serializer should return a result as.</typeparam>
    /// <returns><code>TRUE</code> if the serializer was able to successfully deserialize the value; otherwise <code>FALSE</code></returns>
    public bool TryDeserialize<T>(string serializedString, [NotNullWhen(true)] out T? deserializedObject, Action<TOptions>? configure = null);
}
