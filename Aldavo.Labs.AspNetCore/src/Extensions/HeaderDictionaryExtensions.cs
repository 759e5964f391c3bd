/*
 * Reads a request header as a Guid. It returns null if the header is absent or does not parse,
 * including when several values are joined by commas.
 */
using Microsoft.AspNetCore.Http;

namespace Aldavo.Labs.AspNetCore.Extensions;

public static class HeaderDictionaryExtensions {
    public static Guid? GetAsGuid(this IHeaderDictionary headerDictionary, string key) {
        if (!headerDictionary.TryGetValue(key, out var value)) {
            return null;
        }

        return !Guid.TryParse(value.ToString(), out var guid) ?
            null :
            guid;
    }

}
