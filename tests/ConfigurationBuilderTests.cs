/*
 * Checks how the configuration builder composes settings from several sources: JSON files in a
 * Config folder under a chosen root, the environment name and command-line arguments. It also
 * checks how RegisterConfigurationFor binds, validates and publishes one settings class. Each
 * settings class names its section with FromConfiguration, and data-annotation rules decide
 * whether a bound object is accepted. An accepted object is shared by the service collection and
 * the static ComposedConfiguration. That static state spans the whole test process, and each test
 * here registers different settings types.
 */
using System.ComponentModel.DataAnnotations;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder.Attributes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests;

[FromConfiguration("Mail")]
public class MailSettings
{
    [Required] public string Host { get; set; } = string.Empty;
    public int Port { get; set; }
    public string? Sender { get; set; }
}

[FromConfiguration("Pool")]
public class PoolSettings
{
    [Range(1, 10)] public int Size { get; set; }
}

/// <summary>
/// Optional means a missing section falls back to the class defaults instead of being refused.
/// </summary>
[FromConfiguration("Cache", Optional = true)]
public class CacheSettings
{
    public int Minutes { get; set; } = 5;
}

[FromConfiguration("Queue")]
public class QueueSettings
{
    /// <summary>
    /// Required on a nullable string, so a file without Name leaves it null and fails validation.
    /// </summary>
    [Required] public string? Name { get; set; }
    public int Workers { get; set; }
}

/// <summary>
/// Carries no FromConfiguration attribute, so registering it is refused.
/// </summary>
public class UnmarkedSettings
{
}

public class ConfigurationBuilderTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance per test, so each test writes into its own temporary root,
    /// which Dispose removes.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("configuration").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    private IServiceCollection BuildConfiguration(string environment, params (string File, string Json)[] files)
    {
        Directory.CreateDirectory(Path.Combine(_root, "Config"));
        foreach ((string file, string json) in files)
            File.WriteAllText(Path.Combine(_root, "Config", file), json);

        // The folder's root is not the content root, and an operator sets one value on the command line.
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { EnvironmentName = environment, Args = new[] { "--Mail:Sender=operator" } });
        // Root points the builder at the temporary folder, while the content root stays the
        // default.
        builder.BuildConfiguration(options => options.Root = _root);
        return builder.Services;
    }

    [Fact]
    public void BindsAFolderFileAndItsEnvironmentVariant()
    {
        // Host comes from Defaults.JSON, and the Staging file overrides Port 25 from Mail.json to
        // 2525. The Development and Production files are ignored. Sender "files" loses to the
        // command-line value "operator". The upper-case .JSON extension is still read.
        IServiceCollection services = BuildConfiguration("Staging",
            ("Defaults.JSON", "{ \"Mail\": { \"Host\": \"smtp.example\" } }"),
            ("Mail.json", "{ \"Mail\": { \"Port\": 25, \"Sender\": \"files\" } }"),
            ("Mail.Staging.json", "{ \"Mail\": { \"Port\": 2525 } }"),
            ("Mail.Development.json", "{ \"Mail\": { \"Port\": 1025 } }"),
            ("Mail.Production.json", "{ \"Mail\": { \"Port\": 80 } }"));

        MailSettings settings = services.RegisterConfigurationFor<MailSettings>();

        Assert.Equal(("smtp.example", 2525, "operator"), (settings.Host, settings.Port, settings.Sender));
        // The same instance comes back from the container, from the static lookup and from a
        // second registration, so registering twice does not bind again.
        Assert.Same(settings, services.BuildServiceProvider().GetRequiredService<MailSettings>());
        Assert.Same(settings, ComposedConfiguration.GetConfigurationFor<MailSettings>());
        Assert.True(ComposedConfiguration.TryGetConfigurationFor(out MailSettings? found));
        Assert.Same(settings, found);
        Assert.Same(settings, services.RegisterConfigurationFor<MailSettings>());
    }

    [Fact]
    public void WritesATemplateForAMissingSection()
    {
        IServiceCollection services = BuildConfiguration("Production");

        // Production with no files has no Cache section, so the class defaults are used and a
        // template named after the class is written with the section name and default values.
        CacheSettings settings = services.RegisterConfigurationFor<CacheSettings>();

        Assert.Equal(5, settings.Minutes);
        string template = File.ReadAllText(Path.Combine(_root, "Config", "CacheSettings.json"));
        // Whitespace is stripped so the check ignores how the template is indented.
        Assert.Equal("{\"Cache\":{\"Minutes\":5}}", string.Concat(template.Where(c => !char.IsWhiteSpace(c))));
    }

    [Fact]
    public void RefusesInvalidOrUnmarkedConfigurations()
    {
        IServiceCollection services = BuildConfiguration("Production", ("Queue.json", "{ \"Queue\": { \"Workers\": 3 } }"),
            ("Pool.json", "{ \"Pool\": { \"Size\": 0 } }"));

        // Queue lacks its required Name, and Pool's Size of 0 lies outside 1 to 10; both throw a
        // plain Exception with the same message.
        Assert.Equal("Invalid Configuration object found", Assert.Throws<Exception>(() => services.RegisterConfigurationFor<QueueSettings>()).Message);
        Assert.Equal("Invalid Configuration object found", Assert.Throws<Exception>(() => services.RegisterConfigurationFor<PoolSettings>()).Message);
        // A refused object is not published: TryGetConfigurationFor reports false and
        // GetConfigurationFor throws ArgumentNullException.
        Assert.False(ComposedConfiguration.TryGetConfigurationFor(out QueueSettings? _));
        Assert.Throws<ArgumentNullException>(() => ComposedConfiguration.GetConfigurationFor<QueueSettings>());
        Assert.Contains("[FromConfiguration]", Assert.Throws<Exception>(() => services.RegisterConfigurationFor<UnmarkedSettings>()).Message);
    }
}
