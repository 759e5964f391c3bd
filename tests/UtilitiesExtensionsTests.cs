/*
 * Checks the string, enum, dictionary and stream extension methods. Colour has one member with a
 * Description, one with a Display name and one with neither, and JsonSerializerTests also uses it.
 * Note is the target type for XML parsing.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text;
using Aldavo.Labs.Utilities.Extensions.Dictionaries;
using Aldavo.Labs.Utilities.Extensions.Enums;
using Aldavo.Labs.Utilities.Extensions.Streams;
using Aldavo.Labs.Utilities.Extensions.Strings;
using Xunit;

namespace Backend.Tests;

public enum Colour
{
    /// <summary>
    /// Values 1 to 3 matter: ParseAsEnumValuesList and ConcatAsEnumValuesList work with these
    /// numbers, and 99 is not defined.
    /// </summary>
    [Description("Bright red")] Red = 1,
    [Display(Name = "Leaf green")] Green = 2,
    Blue = 3
}

public class Note
{
    public string Text { get; set; } = string.Empty;
}

public class UtilitiesExtensionsTests
{
    [Fact]
    public void StringHelpersWorkTogether()
    {
        Assert.Equal("fallback", "".OrIfEmpty("fallback"));
        Assert.True("report.txt".IsWildcardMatch("*.TXT"));
        Assert.Equal("Ada Lovelace", "Ada".And("Lovelace"));
        Assert.Equal("A", "Ada".Initials());
        // Entries that aren't integers are skipped, so "1,x,3" gives [1, 3].
        Assert.Equal(new[] { 1, 3 }, "1,x,3".ParseAsIntValuesList());
        // A hyphen goes before a capital that follows a lowercase letter, and everything is
        // lowercased. "ABcDef" therefore gives "abc-def", not "a-bc-def".
        Assert.Equal("my-kebab-case", "myKebabCase".ToKebabCase());
        Assert.Equal("hello", "<Note><Text>hello</Text></Note>".ParseAsXml<Note>()!.Text);
    }

    [Fact]
    public void StringRulesAndEdgeCases()
    {
        Assert.Equal("a", "a".OrIf(string.IsNullOrWhiteSpace, "b"));
        Assert.Equal("b", " ".OrIf(string.IsNullOrWhiteSpace, "b"));
        Assert.Equal("alt", ((string?)null).OrIfEmpty("alt"));

        Assert.True("anything".IsWildcardMatch("*"));
        Assert.True("report.txt".IsWildcardMatch("rep*"));
        Assert.True("a-middle-b".IsWildcardMatch("a*b"));
        Assert.False("a-middle-c".IsWildcardMatch("a*b"));
        // The dot in the pattern is literal, not any character, so "axbzc" fails where "a.bzc"
        // matches.
        Assert.True("a.bzc".IsWildcardMatch("a.b*c"));
        Assert.False("axbzc".IsWildcardMatch("a.b*c"));
        Assert.True("INVOICE-7.PDF".IsWildcardMatch("invoice-*.pdf"));
        Assert.False("INVOICE-7.PDF".IsWildcardMatch("invoice-*.pdf", StringComparison.Ordinal));
        Assert.False("text".IsWildcardMatch(null));
        Assert.False(((string?)null).IsWildcardMatch("rep*"));
        Assert.False(((string?)null).IsWildcardMatch("*.txt"));

        // And joins with a space by default, returns the first string when the other is null, and
        // takes an explicit separator as a middle argument.
        Assert.Equal("a", "a".And(null));
        Assert.Equal("", ((string?)null).And(""));
        Assert.Equal("a/b", "a".And("/", "b"));
        // An empty string has no initials, so the result is null rather than empty.
        Assert.Null("".Initials());
        Assert.Empty(((string?)null).ParseAsIntValuesList());
        Assert.Equal("abc-def", "ABcDef".ToKebabCase());

        Assert.Null("<Note><Text>unclosed</Note>".ParseAsXml<Note>());
        Assert.Null("".ParseAsXml<Note>());
    }

    [Fact]
    public void EnumHelpersDescribeConcatAndParse()
    {
        Assert.Equal("Bright red", Colour.Red.Description());
        Assert.Equal("Leaf green", Colour.Green.Description());
        Assert.Equal("Blue", Colour.Blue.Description());
        // An undefined value describes as an empty string, while a member with no attribute falls
        // back to its name.
        Assert.Equal("", ((Colour)99).Description());

        var described = typeof(Colour).Describe().ToList();
        // The list is sorted by label: "Blue" < "Bright red" < "Leaf green", which puts Red second
        // with value 1.
        Assert.Equal(new[] { "Blue", "Red", "Green" }, described.Select(d => d.Name));
        Assert.Equal((1, "Bright red"), (described[1].Value, described[1].Label));
        // A type that isn't an enum throws instead of yielding an empty list.
        Assert.Throws<InvalidOperationException>(() => typeof(string).Describe());

        // Members are joined as their numbers with ", ", and an empty array gives null.
        Assert.Equal("1, 3", new[] { Colour.Red, Colour.Blue }.ConcatAsEnumValuesList());
        Assert.Null(Array.Empty<Colour>().ConcatAsEnumValuesList());

        // Names and numbers are both accepted, so 3 becomes Blue. The unknown name, the blank
        // entry and the undefined 99 are dropped, and input order is kept.
        Assert.Equal(new[] { Colour.Red, Colour.Blue, Colour.Green }, "Red, Purple, ,3,99,Green".ParseAsEnumValuesList<Colour>());
        Assert.Empty(((string?)null).ParseAsEnumValuesList<Colour>());
        Assert.Throws<InvalidOperationException>(() => "1".ParseAsEnumValuesList<int>());
    }

    [Fact]
    public void DictionaryValuesParseByType()
    {
        Dictionary<string, object?> values = new()
        {
            ["count"] = "42",
            ["ratio"] = 0.5,
            ["flag"] = "Yes",
            ["none"] = null,
            ["on"] = true,
            ["text-on"] = "true",
        };

        // "42" parses as an int from text, and 0.5 is taken from a stored double.
        Assert.True(values.TryParseValue("count", out int count));
        Assert.Equal(42, count);
        Assert.True(values.TryParseValue("ratio", out double ratio));
        Assert.Equal(0.5, ratio);
        // "Yes" is accepted as true, and so are the bool true and the text "true".
        Assert.True(values.TryParseValue("flag", out bool flag));
        Assert.True(flag);
        Assert.True(values.TryParseValue("on", out bool on) && on);
        Assert.True(values.TryParseValue("text-on", out bool textOn) && textOn);
        // A missing key still returns true and gives the type's default, false.
        Assert.True(values.TryParseValue("missing", out bool missingFlag));
        Assert.False(missingFlag);
        // A null value gives an empty string, not null.
        Assert.True(values.TryParseValue("none", out string text));
        Assert.Equal(string.Empty, text);
        // "Yes" can't become an int, so this parse reports failure.
        Assert.False(values.TryParseValue("flag", out int _));
    }

    [Fact]
    public void StreamsAreReadWholeWhateverTheirPosition()
    {
        byte[] bytes = Encoding.UTF8.GetBytes("hello");
        using BufferedStream buffered = new(new MemoryStream(bytes));
        // Reading one byte moves the position, yet ToBytesArray still returns all five bytes.
        buffered.ReadByte();

        Assert.Equal(bytes, buffered.ToBytesArray());
        // The conversion starts at position 3 and still encodes the whole "hello".
        Assert.Equal("aGVsbG8=", new MemoryStream(bytes) { Position = 3 }.ToBase64String());
    }
}
