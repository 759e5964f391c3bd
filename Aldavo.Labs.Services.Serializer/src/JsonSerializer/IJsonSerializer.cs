/*
 * Fixes the generic serializer contract to the JSON options type.
 */
using System.Diagnostics.CodeAnalysis;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Options;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer;

public interface IJsonSerializer : ISerializer<JsonSerializerServiceOptions> {}
