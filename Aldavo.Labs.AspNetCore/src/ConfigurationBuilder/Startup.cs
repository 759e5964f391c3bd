/*
 * Adds extension methods on WebApplicationBuilder that layer the JSON files of a configuration
 * folder into the app configuration, then bind, validate and register every concrete class marked
 * with FromConfigurationAttribute. BuildConfiguration applies the caller's options, runs
 * composition, then runs registration. Each bound object becomes a singleton and is also handed to
 * ComposedConfiguration for lookup by exact type. When a section is absent, a default instance is
 * written as a template file into the same folder that composition scans.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Text;
using JetBrains.Annotations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.CommandLine;
using Microsoft.Extensions.Configuration.EnvironmentVariables;
using Newtonsoft.Json;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder.Attributes;

namespace Aldavo.Labs.AspNetCore.ConfigurationBuilder;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

using static System.IO.Path;
using static Aldavo.Labs.Utilities.Guard.Guard;

/// <summary>
///     Startup of the Configuration composition
/// </summary>
[PublicAPI]
public static class Startup
{
    /// <summary>
    ///     Start the ConfigurationBuilder
    /// </summary>
    /// <param name="builder">Application builder</param>
    /// <param name="configure">
    ///     External options
    /// </param>
    public static WebApplicationBuilder BuildConfiguration(
        [UsedImplicitly] this WebApplicationBuilder builder,
        Action<ConfigurationBuilderOptions> configure = null
    )
    {
        // Basic configuration
        var options = new ConfigurationBuilderOptions();

        // Invoke the "optional" user configuratiom
        configure?.Invoke(options);

        Log.Debug("[ ConfigurationBuilder ] : Compose Configuration Json Files");
        ComposeConfiguration(builder.Host, options);

        Log.Debug("[ ConfigurationBuilder ] : Validating and Registering Configuration");
        RegisterConfiguration(builder, options);

        return builder;
    }

    private static void ComposeConfiguration(
        this IHostBuilder hostBuilder,
        ConfigurationBuilderOptions options
    )
    {
        var mainSettingsFolder = options.ConfigurationPath;
        // Creating the folder keeps Directory.GetFiles from throwing on a missing path; the new
        // folder is empty, so no extra files are added, but templates can be written there later.
        if (!Directory.Exists(mainSettingsFolder))
        {
            Log.Warning($"  ! Requested Configuration root Folder {mainSettingsFolder} does not exists. It will be created");
            
            Directory.CreateDirectory(mainSettingsFolder);
        }

        // Keeps only base files: "Db.json" stays, while "Db.Development.json", "Db.Staging.json"
        // and "Db.Production.json" are dropped because the loop adds the environment file itself;
        // sorting by name without the extension gives a fixed load order.
        var allRootConfigurationFiles =
            Directory
                .GetFiles(mainSettingsFolder)
                .Where(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                .Select(f => GetFileName(f))
                .Where(f => !GetFileNameWithoutExtension(f).EndsWith(".Development", StringComparison.OrdinalIgnoreCase))
                .Where(f => !GetFileNameWithoutExtension(f).EndsWith(".Staging", StringComparison.OrdinalIgnoreCase))
                .Where(f => !GetFileNameWithoutExtension(f).EndsWith(".Production", StringComparison.OrdinalIgnoreCase))
                .OrderBy(name => GetFileNameWithoutExtension(name));

        hostBuilder.ConfigureAppConfiguration(
            (context, builder) =>
            {
                // Falls back to "Production" when the host has no environment name.
                var env = context.HostingEnvironment.EnvironmentName ?? Environments.Production;

                // Both appsettings files are optional and use relative paths, so they resolve
                // against the configuration builder's base path, not ConfigurationPath.
                builder.AddJsonFile("appsettings.json", true, options.ReloadOnChange);
                builder.AddJsonFile($"appsettings.{env}.json", true, options.ReloadOnChange);
                
                foreach (var configFilename in allRootConfigurationFiles)
                {
                    Log.Debug($"  - Injecting Configuration file : {configFilename}");
                    // A base file is required, and it is added from ConfigurationPath, the folder
                    // that was scanned.
                    builder.AddJsonFile(
                        Combine(options.ConfigurationPath, configFilename),
                        false,
                        options.ReloadOnChange
                    );
                    // For "Db.json" in environment "Staging", this adds an optional
                    // "Db.Staging.json" right after its base file, so its keys override Db.json.
                    // The file list was built before this delegate, so only files present at that
                    // scan are added.
                    builder.AddJsonFile(
                        Combine(options.ConfigurationPath, GetFileNameWithoutExtension(configFilename) + "." + env + ".json"),
                        true,
                        options.ReloadOnChange
                    );
                }

                // Environment variables and command-line arguments keep the last word over the files added here.
                foreach (var source in builder.Sources.Where(s => s is EnvironmentVariablesConfigurationSource or CommandLineConfigurationSource).ToList())
                {
                    // Removing and re-adding moves each source to the end of the list; the ToList
                    // snapshot avoids changing Sources while it is being enumerated.
                    builder.Sources.Remove(source);
                    builder.Sources.Add(source);
                }
            }
        );
    }

    private static void RegisterConfiguration(this WebApplicationBuilder builder, ConfigurationBuilderOptions options)
    {
        // Only assemblies already loaded into the domain are scanned; ordering by Name fixes the
        // order of binding, logging and template writes.
        var metaOptions =
            AppDomain.CurrentDomain
                     .GetAssemblies()
                     .SelectMany(a => a.GetTypes())
                     .Where(t => t.IsClass && !t.IsAbstract)
                     .Where(t => t.GetCustomAttribute<FromConfigurationAttribute>() != null)
                     .OrderBy(t => t.Name);

        foreach (var option in metaOptions) ConfigureOption(builder, option, options);
    }

    private static void ConfigureOption(
        this WebApplicationBuilder builder,
        Type option,
        ConfigurationBuilderOptions options
    )
    {
        var attribute = option.GetCustomAttribute<FromConfigurationAttribute>();
        Against.Null(attribute, nameof(FromConfigurationAttribute), "[FromConfiguration] attribute is missing on " + option.FullName);

        // [FromConfiguration] on a class DbOptions binds the section "DbOptions", while
        // [FromConfiguration("Data")] binds "Data".
        var rootKey = attribute.Root ?? option.Name;
        var bindedItem = builder.Configuration.GetSection(rootKey).Get(option);

        if (bindedItem == null)
        {
            if (!attribute.Optional) Log.Warning($"  ! Non optional configuration for {option.Name} at key {rootKey} has not been found");

            // This needs a parameterless constructor. The template, for example "DbOptions.json"
            // holding {"DbOptions": {defaults}}, overwrites any file of that name and, because it
            // ends in .json, is loaded as a required base file on a later run.
            bindedItem = Activator.CreateInstance(option);
            Log.Debug($"  ? Writing {option.Name} Json Options Template");

            File.WriteAllText(
                Combine(options.ConfigurationPath, option.Name + ".json"),
                JsonConvert.SerializeObject(new Dictionary<string, object?> { { rootKey, bindedItem } }, Formatting.Indented),
                Encoding.UTF8
            );
        }

        Against.Null(bindedItem, "settings");
        
        var validationContext = new ValidationContext(bindedItem!);
        var results = new List<ValidationResult>();
        // Every validation attribute on the top-level properties is checked, not only [Required].
        Validator.TryValidateObject(bindedItem!, validationContext, results, validateAllProperties: true);
        // Throwing here ends startup, so neither this type nor any type ordered after it is
        // registered.
        if (results.Any())
        {
            Log.Error($"  x Some validation error occured while parsing {rootKey} configuration object:");
            foreach (var result in results) Log.Error($"    - {result.ErrorMessage}");

            throw new Exception("Invalid Configuration object found");
        }

        // The singleton is keyed by the concrete class, so consumers resolve that exact type,
        // matching the exact-type lookup in ComposedConfiguration.
        builder.Services.AddSingleton(option, bindedItem!);
        ComposedConfiguration.Register(bindedItem!);
        Log.Debug($"  - Injecting Singleton Configuration : {option.Name}");
    }
}
