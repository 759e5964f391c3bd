using JetBrains.Annotations;

namespace Aldavo.Labs.AspNetCore.ConfigurationBuilder.Attributes;

/// <summary>
///     Definition of a Configuration metadata marker
/// </summary>
[PublicAPI, AttributeUsage(AttributeTargets.Class)]
public class FromConfigurationAttribute : Attribute
{
    /// <inheritdoc cref="FromConfigurationAttribute" />
    public FromConfigurationAttribute()
    { }

    /// <inheritdoc cref="FromConfigurationAttribute" />
    public FromConfigurationAttribute(string root) => Root = root;

    /// <summary>
    ///     Root of the configuration
    /// </summary>
    public string? Root { get; set; }

    /// <summary>
    ///     Check if the configuration is optional or not<br />
    ///     <b>Mandatory (default)</b><br />
    ///     If value is false a warning is logged when the key is not found
    /// </summary>
    public bool Optional { get; set; } = false;
};
