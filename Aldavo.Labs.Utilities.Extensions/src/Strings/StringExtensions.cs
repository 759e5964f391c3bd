namespace Aldavo.Labs.Utilities.Extensions.Strings;

using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;

public static class StringExtensions
{
    /// <summary>
    /// Null and empty both yield the alternative; for example "" gives the alternative and "a"
    /// gives "a".
    /// </summary>
    public static string OrIfEmpty(this string? source, string alternative) => OrIf(source, string.IsNullOrEmpty, alternative);

    /// <summary>
    /// The checker is never called with null, because a null source returns the alternative first.
    /// The final coalesce turns a null alternative into an empty string.
    /// </summary>
    public static string OrIf(this string? source, Func<string, bool> checker, string alternative) =>
        (source == null ? alternative : checker(source) ? alternative : source) ?? string.Empty;

    public static bool IsWildcardMatch(
        this string? source,
        string? pattern,
        StringComparison comparisonType = StringComparison.CurrentCultureIgnoreCase
    )
    {
        // Avoid null pattern, we cannot match
        if (String.IsNullOrEmpty(pattern))
            return false;

        // A single wild matches everything
        if (string.Equals(pattern, "*"))
            return true;

        // Evaluate the number of wilds inside the pattern
        var numberOfWilds = pattern.Count(x => x.Equals('*'));

        // Check direct comparison
        if (numberOfWilds == 0)
            return string.Equals(source, pattern, comparisonType);

        // Pattern like *... or ...*
        if (numberOfWilds == 1 && (pattern.StartsWith("*") || pattern.EndsWith("*")))
        {
            // With exactly one star at one edge, removing it leaves the fixed part; for example
            // "*.txt" becomes ".txt".
            string endsWith = pattern.Replace("*", "");

            if (pattern.StartsWith("*"))
                return source != null && source.EndsWith(endsWith, comparisonType);

            // This is reached only when the single star is at the end, so the fixed part must be a
            // prefix.
            if (pattern.EndsWith("*"))
                return source != null && source.StartsWith(endsWith, comparisonType);
        }

        // Let .net check for regex validity
        try
        {
            // Escaping first makes every other regex character literal. The escaped star "\*" then
            // becomes ".*", and the anchors require the whole string to match; for example "a*b"
            // becomes "^a.*b$". Case is ignored for the ...IgnoreCase comparisons, as in the paths above.
            return Regex.IsMatch(
                source!,
                "^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$",
                comparisonType
                    is StringComparison.CurrentCultureIgnoreCase
                        or StringComparison.InvariantCultureIgnoreCase
                        or StringComparison.OrdinalIgnoreCase
                    ? RegexOptions.IgnoreCase
                    : RegexOptions.None
            );
        }
        catch
        {
            // Any exception during matching is reported as no match instead of being propagated.
            return false;
        }
    }

    public static string And(this string? source, string? next) => And(source, " ", next);

    public static string And(this string? source, string separator, string? next)
    {
        // Check next is not null (caller may did not va;ifate the result of next value)
        string?[] alternatives = new[] { source, next }.Where(s => !string.IsNullOrEmpty(s)).ToArray();
        // Null or empty parts are dropped before joining, so no stray separator appears; for
        // example ("a", null) gives "a" and (null, "") gives "".
        return alternatives.Any() ? string.Join(separator, alternatives) : string.Empty;
    }

    /// <summary>
    /// Only the first character of the whole string is returned, not one per word. Null or empty
    /// input gives null.
    /// </summary>
    public static string? Initials(this string? source) => string.IsNullOrEmpty(source) ? null : source.First().ToString();

    /// <summary>
    /// Tokens that do not parse as int are skipped silently; for example "1,x,3" gives 1 and 3.
    /// Null input gives an empty sequence.
    /// </summary>
    public static IEnumerable<int> ParseAsIntValuesList(this string? source, char separator = ',') =>
        (source == null ? Enumerable.Empty<int>() : source.Split(separator)
            .Select(s => int.TryParse(s, out int value) ? value : (int?) null)
            .Where(n => n.HasValue)
            .Select(n => n!.Value)
        );

    /// <summary>
    /// This method replaces all lower case letter followed by an upper case letter by concatenating them with a "-"
    /// e.g:  "testTest" --> "test-test"
    /// </summary>
    /// <param name="str">string to convert to kebab case</param>
    /// <returns>"my-kebab case"</returns>
    public static string ToKebabCase(this string str) => Regex.Replace(str, RegexPatterns.LowerThenUpperLetter, "$1-$2").ToLowerInvariant();

    private static class RegexPatterns
    {
        /// <summary>
        /// This captures a lowercase letter directly followed by an uppercase one. Runs of capitals
        /// such as "ABc" are not split.
        /// </summary>
        internal const string LowerThenUpperLetter = "([a-z])([A-Z])";
    }

    /// <returns>
    /// The parsed <typeparamref name="T"/> object if the string could be parsed, otherwise null
    /// </returns>
    public static T? ParseAsXml<T>(this string? source) where T : class
    {
        // Null or empty input returns null without creating a serializer.
        if(string.IsNullOrEmpty(source))
            return null;

        // Try parse XML string value
        try
        {
            using MemoryStream stream = new();
            using StreamWriter writer = new(stream);

            // Trimming removes leading whitespace, which would otherwise sit before an XML
            // declaration that must come first.
            writer.Write(source!.Trim());
            // Flush moves the writer's buffered text into the stream, and the rewind lets the
            // reader start at byte zero. Without both, the reader sees no data.
            writer.Flush();
            stream.Position = 0;

            using XmlReader reader = XmlReader.Create(stream, new() { ConformanceLevel = ConformanceLevel.Document });
            // Malformed XML, a root that does not map to T, or a result of another type all end as
            // null.
            return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
        }
        catch
        {
            return null;
        }
    }
}
