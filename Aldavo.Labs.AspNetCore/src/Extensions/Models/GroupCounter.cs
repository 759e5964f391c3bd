/*
 * Key-and-count pair produced by CountByGroup. The grouping constructor takes the key of an
 * existing grouping and counts its elements.
 */
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;

namespace Aldavo.Labs.AspNetCore.Extensions.Models;

[ApiResponseDto]
public class GroupCounter<TSource> {
    public readonly TSource Group;
    public readonly int Count;

    public GroupCounter(TSource group, int count) {
        Group = group;
        Count = count;
    }

    public GroupCounter(IGrouping<TSource, object> grouping) : this(grouping.Key, grouping.Count()) { }
}
