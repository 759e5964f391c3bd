/*
 * Reads a query-string parameter as a Guid, with null when it is missing or does not parse. A
 * repeated parameter is joined with commas and so never parses.
 */
using Microsoft.AspNetCore.Http;

namespace Aldavo.Labs.AspNetCore.Extensions;

public static class QueryCollectionExtensions {
    public static Guid? GetAsGuid(this IQueryCollection queryCollection, string key) {
        if (!queryCollection.TryGetValue(key, out var stringValues)) {
            return null;
        }

        if (!Guid.TryParse(stringValues.ToString(), out var guid)) {
            return null;
        }

        return guid;
    }

}
