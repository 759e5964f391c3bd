using Serilog;

namespace Aldavo.Labs.AspNetCore.ConfigurationBuilder;

/// <summary>
///     Configuration Options for the ConfigurationBuilder object
/// </summary>
public class ConfigurationBuilderOptions
{
    /// <summary>
    ///     Default Configuration Folder (relative to the
    ///     <see cref="Root"/> path. 
    /// </summary>
    public const string DefaultConfigurationFolder = "Config";

    /// <summary>
    /// Path to all configuration files. It must be set to a directory path
    /// that exists on the system
    /// </summary>
    public string Folder { get; set; } = DefaultConfigurationFolder;

    /// <summary>
    ///     A Flag to indicate that we have to reload the configuration if there are some modification
    /// </summary>
    public bool ReloadOnChange { get; set; } = false;

    /// <summary>
    /// Root Directory for tha configuration.
    /// </summary>
    public string Root { get; set; } = Directory.GetCurrentDirectory();

    /// <summary>
    ///     Path to the configuration directory. It is equivalent to :
    ///     <code>
    ///         Path.Combine(this.Root, this.Folder);
    ///     </code>
    /// </summary>
    public string ConfigurationPath => Path.Combine(Root, Folder);
}
