using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Options;

public partial class JsonSerializerServiceOptions
{
    #region > -- DELEGATE METHODS -- <

    /// <summary>
    /// Runs after the built-in settings are applied, so it has the final say over them.
    /// </summary>
    public Action<JsonSerializerSettings>? ConfigureSerializerSettings { get; set; } = null;

    #endregion

    #region > -- SERVICE CONFIGURATION -- <

    /// <summary>
    /// Indicates whether we should format the serialized strings in a easy to read format, usefully for debug purposes,
    /// or not. By default, we're going to set this to <code>FALSE</code> as serializing to a human readable string will
    /// increase the data size.
    /// </summary>
    public bool BeautifySerialization { get; set; } = false;

    /// <summary>
    /// Additional optional to support serializing all DateTime object as UTC object, using the <code>Z</code> formatting
    /// when serializing.
    ///
    /// <para>Note that this options will overwrite any other settings on DateTime, and when trying to serialize a value
    /// that is not a UTC DateTime value, the value will first be parsed to a UTC object.</para>
    /// </summary>
    public bool UseUtcDateTimeConverter { get; set; } = true;

    /// <summary>
    /// By default, we're going to override any serialization format the for any <see cref="DateTime"/> or <see cref="DateTime?"/>
    /// properties to use the <code>ISO8601 "yyyy-MM-ddTHH:mm:ss.fffffffZ"</code> date format.
    ///
    /// <para>Note that this option will not influence the serialization of <see cref="DateOnly"/> or <see cref="DateOnly?"/>.</para>
    /// </summary>
    public string? UtcDateTimeSerializationFormat { get; set; }

    /// <summary>
    /// Additional optional to support serializing the bitmus from <see cref="FlagsAttribute"/> enums as a string array,
    /// rather than a comma seperated value.
    /// </summary>
    public bool UseFlagEnumToArrayConverter { get; set; } = true;

    /// <summary>
    /// Additional optional to support serializing the value from any enum as a string value, rather than an integer value.
    /// </summary>
    public bool UseStringEnumConverter { get; set; } = true;

    /// <summary>
    /// The naming strategy the converter, use when converting any enum value to a string.
    ///
    /// <para>Default is set to <see cref="DefaultNamingStrategy"/>.</para>
    /// </summary>
    public NamingStrategy StringEnumConverterNamingStrategy { get; set; } = new DefaultNamingStrategy();

    #endregion
}
