/*
 * Stores Guids and JSON-serialized objects in the session as strings and reads them back. The Get
 * methods wrap the Try methods and return null or default on any failure.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace Aldavo.Labs.AspNetCore.Extensions;

public static class SessionExtensions {
    public static void SetGuid(this ISession session, string key, Guid guid) {
        session.SetString(key, guid.ToString());
    }

    public static Guid? GetGuid(this ISession session, string key) {
        session.TryGetGuid(key, out var result);
        return result;
    }

    public static bool TryGetGuid(this ISession session, string key, [NotNullWhen(true)] out Guid? guid) {
        var str = session.GetString(key);
        // An absent entry, an empty string and a string that is not a Guid all report false with a
        // null result.
        if (!string.IsNullOrEmpty(str) && Guid.TryParse(str, out var result)) {
            guid = result;
            return true;
        }

        guid = null;
        return false;
    }

    public static void SetData<T>(this ISession session, string key, T data) {
        var str = JsonSerializer.Serialize(data);
        session.SetString(key, str);
    }

    /// <summary>
    /// For a non-nullable value type T, a miss returns default rather than null, for example 0 for
    /// int.
    /// </summary>
    public static T? GetData<T>(this ISession session, string key) {
        session.TryGetData<T>(key, out var result);
        return result;
    }

    public static bool TryGetData<T>(this ISession session, string key, [NotNullWhen(true)] out T? data) {
        var str = session.GetString(key);
        if (string.IsNullOrEmpty(str)) {
            data = default;
            return false;
        }

        // Malformed JSON or a type mismatch is caught and reported as false. A stored JSON "null"
        // deserializes to null, so it also reports false.
        try {
            data = JsonSerializer.Deserialize<T>(str);
            return data != null;
        } catch {
            data = default;
            return false;
        }
    }
}
