/*
 * Reads dictionary entries as text and converts them to string, int, double, float or bool through
 * overloads of one name. Each overload goes through the private helper, which yields null for a
 * missing key or a null value. The number parses then return false, while the string and bool
 * overloads always return true, falling back to empty text or false.
 */
namespace Aldavo.Labs.Utilities.Extensions.Dictionaries;

using System;
using System.Collections.Generic;
using System.Linq;

public static class DictionariesExtensions
{
    private static string? GetStringValue<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) =>
        !dictionary.TryGetValue(key, out TValue? value) || value is null ? null : value.ToString();

    public static bool TryParseValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out string value)
    {
        value = dictionary.GetStringValue(key) ?? string.Empty;
        return true;
    }

    public static bool TryParseValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out int value) =>
        int.TryParse(dictionary.GetStringValue(key), out value);

    public static bool TryParseValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out double value) =>
        double.TryParse(dictionary.GetStringValue(key), out value);

    public static bool TryParseValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out float value) =>
        float.TryParse(dictionary.GetStringValue(key), out value);

    /// <summary>
    /// The stored text is lowercased before the lookup, so "YES" or "True" also count as true.
    /// </summary>
    private static readonly string[] BooleanTrueValues = { "1", "yes", true.ToString().ToLowerInvariant() };

    public static bool TryParseValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out bool value)
    {
        string? stringValue = dictionary.GetStringValue(key);
        value = stringValue != null && BooleanTrueValues.Contains(stringValue.ToLowerInvariant());
        return true;
    }
}
