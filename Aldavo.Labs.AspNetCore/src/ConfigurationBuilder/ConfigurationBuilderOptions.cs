using JetBrains.Annotations;

namespace Aldavo.Labs.AspNetCore.ConfigurationBuilder;

/// <summary>
///     Definition of the option to configure the ConfigurationBuilder
/// </summary>
[PublicAPI]
public class ConfigurationBuilderOptions
{
    /// <summary>
    ///     Default value of the configuration folder name from the project root
    /// </summary>
    public const string DefaultConfigurationFolder = "Configuration";

    /// <summary>
    ///     Configuration root folder
    /// </summary>
    public string Folder { get; set; } = DefaultConfigurationFolder;

    /// <summary>
    ///     Root folder of the project. In most cases this should be left to default
    /// </summary>
    public string Root { get; set; } = Directory.GetCurrentDirectory();

    /// <summary>
    ///     Enable a "On Change" event on configuration
    /// </summary>
    public bool ReloadOnChange { get; set; } = false;

    /// <summary>
    /// Joins Root and Folder, so with the defaults this is the "Configuration" folder under the
    /// current directory; template files are written here, while JSON loading goes through Folder.
    /// </summary>
    public string ConfigurationPath => Path.Combine(Root, Folder);
};
