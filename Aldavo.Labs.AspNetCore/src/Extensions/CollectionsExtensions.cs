/*
 * Groups a sequence by a key selector and yields one key-and-count pair per distinct key, in
 * first-seen order. An empty sequence yields nothing.
 */
using Aldavo.Labs.AspNetCore.Extensions.Models;

namespace Aldavo.Labs.AspNetCore.Extensions;

public static class CollectionsExtensions {
    public static IEnumerable<GroupCounter<TKey>> CountByGroup<TKey, TSource>(
        this IEnumerable<TSource> collection,
        Func<TSource, TKey> grouping) {
        return collection
            .GroupBy(grouping)
            .Select(g => new GroupCounter<TKey>(g.Key, g.Count()));
    }
}
