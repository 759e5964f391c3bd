/*
 * Checks the IJsonSerializer service registered by AddJsonSerializer and the Newtonsoft settings
 * built by DefaultJsonSerializerSettings. The Document type covers the serializer's rules: a flags
 * enum, a named enum, UTC and nullable dates, and properties hidden by each library's ignore
 * attribute. The service tests pin exact default output, round trips, culture-independent dates,
 * the Try methods and per-call options. The last test checks the plain settings object directly.
 */
using System.Globalization;
using Aldavo.Labs.Services.Serializer.JsonSerializer;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// Read | Write combine to 3, which the default service writes as an array of names and the plain
/// options write as the number.
/// </summary>
[Flags]
public enum Access
{
    None = 0,
    Read = 1,
    Write = 2
}

public class Document
{
    public string DisplayName { get; set; } = string.Empty;
    public DateTime UpdatedAt { get; set; }
    public DateTime? DeletedAt { get; set; }
    public Access Access { get; set; }
    public Colour Colour { get; set; }
    /// <summary>
    /// Newtonsoft's ignore attribute here and System.Text.Json's on the next property. The default
    /// settings are expected to skip both values.
    /// </summary>
    [JsonIgnore] public string Secret { get; set; } = "newtonsoft";
    [System.Text.Json.Serialization.JsonIgnore] public string Hidden { get; set; } = "system-text-json";
}

public class JsonSerializerTests
{
    private static IJsonSerializer CreateSerializer()
    {
        ServiceCollection services = new();
        services.AddJsonSerializer();
        return services.BuildServiceProvider().GetRequiredService<IJsonSerializer>();
    }

    /// <summary>
    /// DeletedAt is left null so output shows how nulls are written, and UpdatedAt is UTC so the
    /// expected text ends in Z.
    /// </summary>
    private static readonly Document Sample = new()
    {
        DisplayName = "Report",
        UpdatedAt = new DateTime(2024, 5, 1, 10, 30, 0, DateTimeKind.Utc),
        Access = Access.Read | Access.Write,
        Colour = Colour.Green
    };

    [Fact]
    public void SerializesWithTheServiceDefaults()
    {
        string json = CreateSerializer().Serialize(Sample);

        // An exact match, so it pins camelCase names, seven fractional digits with Z, an explicit
        // null, and the flags array written with a space after its comma.
        Assert.Equal(
            "{\"displayName\":\"Report\",\"updatedAt\":\"2024-05-01T10:30:00.0000000Z\",\"deletedAt\":null,\"access\":[\"Read\", \"Write\"],\"colour\":\"Green\"}",
            json);
    }

    [Fact]
    public void DeserializesWhatItWrites()
    {
        IJsonSerializer serializer = CreateSerializer();

        Document copy = serializer.Deserialize<Document>(serializer.Serialize(Sample))!;

        Assert.Equal(Sample.DisplayName, copy.DisplayName);
        Assert.Equal(Sample.UpdatedAt, copy.UpdatedAt);
        // The round trip must keep the Utc kind, not just the same clock reading.
        Assert.Equal(DateTimeKind.Utc, copy.UpdatedAt.Kind);
        Assert.Null(copy.DeletedAt);
        Assert.Equal(Access.Read | Access.Write, copy.Access);
        Assert.Equal(Colour.Green, copy.Colour);
    }

    [Fact]
    public void DatesAreWrittenAsIsoTextWhateverTheCulture()
    {
        // CurrentCulture belongs to the current thread, so it is saved here and restored in
        // finally to keep the Thai culture out of later tests.
        CultureInfo previous = CultureInfo.CurrentCulture;
        // The Thai culture counts years in the Buddhist calendar.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        try
        {
            Document dated = new() { UpdatedAt = Sample.UpdatedAt, DeletedAt = Sample.UpdatedAt };
            // Culture-sensitive formatting would print the year as 2567 (2024 + 543) in the
            // Buddhist calendar. Both the service and the plain settings must still write 2024.
            string dates = "\"updatedAt\":\"2024-05-01T10:30:00.0000000Z\",\"deletedAt\":\"2024-05-01T10:30:00.0000000Z\"";

            Assert.Contains(dates, CreateSerializer().Serialize(dated));
            Assert.Contains(dates, JsonConvert.SerializeObject(dated, DefaultJsonSerializerSettings.CreateDefaults()));
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public void TryMethodsReportFailuresInsteadOfThrowing()
    {
        IJsonSerializer serializer = CreateSerializer();

        // Malformed JSON gives false and a null out value instead of an exception.
        Assert.False(serializer.TryDeserialize("{not json", out Document? broken));
        Assert.Null(broken);
        // The JSON literal null parses but yields no object, and that also counts as failure.
        Assert.False(serializer.TryDeserialize("null", out Document? _));
        Assert.True(serializer.TryDeserialize("{\"displayName\":\"x\"}", out Document? parsed));
        Assert.Equal("x", parsed.DisplayName);
        // An options callback that throws makes TrySerialize return false, so the callback runs
        // inside the guarded part of the call.
        Assert.False(serializer.TrySerialize(Sample, out string? _, _ => throw new InvalidOperationException()));
    }

    [Fact]
    public void PerCallOptionsDoNotChangeTheService()
    {
        IJsonSerializer serializer = CreateSerializer();

        // Turning off both enum converters writes Green as 2 and Read | Write as 3, and
        // beautifying adds the space after each colon.
        string plain = serializer.Serialize(Sample, options =>
        {
            options.UseStringEnumConverter = false;
            options.UseFlagEnumToArrayConverter = false;
            options.BeautifySerialization = true;
        });

        Assert.Contains("\"colour\": 2", plain);
        Assert.Contains("\"access\": 3", plain);
        // A later call without options still writes names, so per-call changes don't stick to the
        // service.
        Assert.Contains("\"colour\":\"Green\"", serializer.Serialize(Sample));
    }

    [Fact]
    public void DefaultSettingsCamelCaseIgnoreAndWriteUtc()
    {
        JsonSerializerSettings settings = DefaultJsonSerializerSettings.CreateDefaults();
        DateTime local = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Local);

        string json = JsonConvert.SerializeObject(new Document { DisplayName = "r", UpdatedAt = local }, settings);

        Assert.Contains("\"displayName\":\"r\"", json);
        // The expected text is built from ToUniversalTime, so the assertion holds in any machine
        // time zone: the local instant is converted to UTC and suffixed with Z.
        Assert.Contains($"\"updatedAt\":\"{local.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.fffffff}Z\"", json);
        Assert.DoesNotContain("newtonsoft", json);
        Assert.DoesNotContain("system-text-json", json);
        // With the UTC option off, the settings carry no converters at all.
        Assert.Empty(DefaultJsonSerializerSettings.CreateDefaults(o => o.UseUtcDateTime = false).Converters);
        // This overload's callback edits the JsonSerializerSettings itself rather than the option
        // flags.
        Assert.Equal(Formatting.Indented, DefaultJsonSerializerSettings.CreateDefaults(s => s.Formatting = Formatting.Indented).Formatting);
    }
}
