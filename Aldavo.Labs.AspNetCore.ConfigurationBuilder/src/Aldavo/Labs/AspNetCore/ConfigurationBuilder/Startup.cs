using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Builder;
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.CommandLine;
using Microsoft.Extensions.Configuration.EnvironmentVariables;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder.Attributes;
using Aldavo.Labs.Utilities.Guard;

namespace Aldavo.Labs.AspNetCore.ConfigurationBuilder;

/// <summary>
///     ASP.Net Core registration integration 
/// </summary>
public static class Startup
{
    /// <summary>
    ///     Last options object used to create configuration
    /// </summary>
    private static ConfigurationBuilderOptions? LastUsedOptions { get; set; }
    
    /// <summary>
    ///     Configuration Root object (saved while building configuration)
    /// </summary>
    private static IConfigurationRoot? ConfigurationRoot { get; set; }

    /// <summary>
    ///     Compose the configuration files. By default, it scan a configuration directory
    ///     to load all json configuration files.
    /// </summary>
    /// <param name="builder">
    ///     The main Entry Builder for ASP.Net Core Entrypoint  
    /// </param>
    /// <param name="configure">
    ///     Configuration method for the Configuration Builder options
    /// </param>
    /// <returns>
    ///     The main WebApplicationBuilder that is provided to allow method chaining
    /// </returns>
    public static WebApplicationBuilder BuildConfiguration(this WebApplicationBuilder builder, Action<ConfigurationBuilderOptions>? configure = null)
    {
        // The options are built fresh on every call, and whatever the callback leaves unset keeps
        // its default: the "Config" folder under the current directory, with no reload.
        var options = new ConfigurationBuilderOptions();
        configure?.Invoke(options);
        
        Log.Debug("[ ConfigurationBuilder ] : Compose Configuration Json Files");
        
        // Initialize and configure the configuration
        builder.Host.ComposeConfiguration(options);

        // Save the current configuration root
        ConfigurationRoot = builder.Configuration;
        
        Log.Debug("[ ConfigurationBuilder ] : Validating and Registering Configuration");

        // Save options for next configuration
        LastUsedOptions = options;
        // Also return the builder instance to allow method chaining
        return builder;
    }

    /// <summary>
    ///     Setup the configuration from the ASP.NET Core for the standard configuration
    ///     folder system. It comes with predefined behaviors.
    /// </summary>
    /// <param name="hostBuilder"></param>
    /// <param name="options"></param>
    private static void ComposeConfiguration(this IHostBuilder hostBuilder, ConfigurationBuilderOptions options)
    {
        var configurationPath = options.ConfigurationPath;

        // If the configuration folder does not exists, we create it for the developper usage
        if (!Directory.Exists(configurationPath))
        {
            Log.Warning($"  ! Requested Configuration root Folder {configurationPath} does not exists. It will be created");
            
            // The folder is created before it is scanned, because Directory.GetFiles throws on a
            // missing directory; an empty folder just yields no extra files.
            Directory.CreateDirectory(configurationPath);
        }

        // We collect all files in the configuration directory
        var allRootConfigurationFiles =
            Directory
                // Scan the input folder for all configuration files
                .GetFiles(configurationPath)
                // Keep only the `.json` files
                .Where(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                // Keep the file name with its extension, whatever its letter case
                .Select(f => Path.GetFileName(f))
                // And only keep the root files
                .Where(f => !new[] { Environments.Development, Environments.Staging, Environments.Production }
                    .Any(environment => Path.GetFileNameWithoutExtension(f).EndsWith($".{environment}", StringComparison.OrdinalIgnoreCase)))
                // Sort them alphabetically by the name without the `.json` portion
                .OrderBy(name => Path.GetFileNameWithoutExtension(name));

        // Configure the application
        hostBuilder
            // Construct the standard ASP.Net Core configuration object
            .ConfigureAppConfiguration((context, builder) =>
            {
                // Collect the name of the environment for files selection
                var env = context.HostingEnvironment.EnvironmentName ?? Environments.Production;

                // Load the root application configuration files
                builder.AddJsonFile("appsettings.json", true, options.ReloadOnChange);
                // Later sources override earlier ones, so the environment file beats
                // appsettings.json, and every folder file added below beats both; the environment
                // variables and command-line arguments are moved after them all.
                builder.AddJsonFile($"appsettings.{env}.json", true, options.ReloadOnChange);
                
                // Now we inject all configuration files we found in the 
                // configuration folder. The method inject both the standard file (from root)
                // and the same files with the `.{env}` extension attached 
                foreach (var fileName in allRootConfigurationFiles)
                {
                    Log.Debug($"  - Injecting Configuration file : {fileName}");
                    
                    // Add the main configuration object, from the folder that was scanned
                    builder.AddJsonFile(
                        Path.Combine(options.ConfigurationPath, fileName),
                        optional: false,
                        reloadOnChange: options.ReloadOnChange
                    );
                    
                    // Add the environment specific configuration object
                    builder.AddJsonFile(
                        Path.Combine(options.ConfigurationPath, $"{Path.GetFileNameWithoutExtension(fileName)}.{env}.json"),
                        optional: true,
                        reloadOnChange: options.ReloadOnChange
                    );
                }

                // Environment variables and command-line arguments keep the last word over the files added here
                foreach (var source in builder.Sources.Where(s => s is EnvironmentVariablesConfigurationSource or CommandLineConfigurationSource).ToList())
                {
                    builder.Sources.Remove(source);
                    builder.Sources.Add(source);
                }
            });
    }

    /// <summary>
    ///     Register all available configurations instances in the Injection Container. They are
    ///     registered using the :
    ///     <code>Services.AddSingleton(type)</code>
    ///     process.
    /// </summary>
    /// <param name="services">
    ///     Service Injection Container 
    /// </param>
    /// <returns>
    ///     Injection Container object in order to allow Method chaining
    /// </returns>
    public static IServiceCollection RegisterConfigurations(this IServiceCollection services) {
        // This overload depends on static state set by BuildConfiguration, so it must run after
        // BuildConfiguration in the same process.
        if (LastUsedOptions is null)
            throw new Exception("To use RegisterConfigurations method without options, the BuildConfiguration() must be called once");
        
        return RegisterConfigurations(services, LastUsedOptions);
    }

    /// <summary>
    ///     Register all available configurations instances in the Injection Container. They are
    ///     registered using the :
    ///     <code>Services.AddSingleton(type)</code>
    ///     process.
    /// </summary>
    /// <param name="services">
    ///     Service Injection Container 
    /// </param>
    /// <param name="options">
    ///     Options given during configuration building
    /// </param>
    /// <returns>
    ///     Injection Container object in order to allow Method chaining
    /// </returns>
    public static IServiceCollection RegisterConfigurations(this IServiceCollection services, ConfigurationBuilderOptions options) {
        // Extract all configuration bindings from loaded assemblies and inject them into
        // the service collection
        var configurationObjects = 
            AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                // Look for properly defined types
                .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttribute<FromConfigurationAttribute>() is not null)
                // Order them by alphabetical order
                .OrderBy(t => t.Name);

        // For each object, inject them
        foreach (var type in configurationObjects)
            RegisterConfigurationFor(services, type, options);

        // Return the Service collection to allow method chaining 
        return services;
    }

    /// <summary>
    ///     Explicit registration of the given Configuration Object
    /// </summary>
    /// <param name="services">
    ///     Service Injection Container 
    /// </param>
    /// <typeparam name="T">
    ///     Configuration Object type
    /// </typeparam>
    /// <returns>
    ///     The configuration object that has been injected
    /// </returns>
    /// <exception cref="Exception">
    ///     The given object has not the [FromConfiguration] attribute
    /// </exception>
    public static T RegisterConfigurationFor<T>(this IServiceCollection services) {
        var type = typeof(T);

        if (type.GetCustomAttribute<FromConfigurationAttribute>() is null)
            throw new Exception(
                $"The ConfigurationObject {type.FullName} has not the [FromConfiguration] attribute");

        if (LastUsedOptions is null)
            throw new Exception("To use RegisterConfigurationFor<T> method without options, the BuildConfiguration() must be called once");

        return (T)RegisterConfigurationFor(services, type, LastUsedOptions);
    }

    /// <summary>
    ///     Process the registration of the configuration object
    /// </summary>
    /// <param name="services">
    ///     Service Injection Container 
    /// </param>
    /// <param name="configurationType">
    ///     The Configuration Object is being injected 
    /// </param>
    /// <param name="options">
    ///     Parameters used during the configuration initialization 
    /// </param>
    /// <returns>
    ///     The configuration Object being registered to allow reinjection
    /// </returns>
    /// <exception cref="Exception">
    ///     The given object has not the [FromConfiguration] attribute
    /// </exception>
    private static object RegisterConfigurationFor(this IServiceCollection services, Type configurationType, ConfigurationBuilderOptions options) {
        // Try to retrieve the object from pre-composition of configuration
        if (ComposedConfiguration.TryGetConfigurationFor(configurationType, out var result))
            return result;

        // Now, we load the object from the configuration
        var attrib = configurationType.GetCustomAttribute<FromConfigurationAttribute>();
        // The public entry points already filter on the attribute, so this guard only protects
        // other callers of this private method.
        Guard.Against.Null(attrib, nameof(FromConfigurationAttribute), $"[FromConfiguration] attribute is missing on {configurationType.FullName}");
            
        // Extract the configuration bloc and inject it into the given Configuration Object
        var root = attrib.Root ?? configurationType.Name;

        // To load the configuration, we need the configuration root
        Guard.Against.Null(ConfigurationRoot, nameof(ConfigurationRoot));
        
        // Retrieve the configuration bloc
        var settings = ConfigurationRoot
            // Select the configuration section
            .GetSection(root)
            // And (try) to convert it into the configuration object
            .Get(configurationType);

        // Check if the configuration is mandatory, or if we need a registration
        if (settings is null)
        {
            // Write a warning to the user as configuration is empty
            if (!attrib.Optional)
                Log.Warning($"  ! Non optional configuration for {configurationType.Name} at key {root} has not been found");

            // Create an empty object and write the configuration to the settings.json file 
            settings = Activator.CreateInstance(configurationType);
            
            Log.Debug($"  ? Writing {configurationType.Name} Json Options Template");
            // A template written here is not in the file list built at startup, so it is only
            // loaded on the next start, where it is a required file.
            File.WriteAllText(
                Path.Combine(options.ConfigurationPath, $"{configurationType.Name}.json"),
                JsonConvert.SerializeObject(new Dictionary<string, object?> {{root, settings}}, Formatting.Indented), System.Text.Encoding.UTF8
            );
        }
                
        // Make extra validation clause for mandatory properties and such things.
        Guard.Against.Null(settings, nameof(settings));
        // Validation also covers default instances, so a required attribute on a missing section
        // stops startup instead of registering an empty object.
        var ctx     = new ValidationContext(settings);
        var results = new List<ValidationResult>();
                
        // Will contains any validation errors while parsing
        Validator.TryValidateObject(settings, ctx, results, validateAllProperties: true);
                
        // Display errors
        if (results.Any())
        {
            Log.Error($"  x Some validation error occured while parsing {root} configuration object:");

            // Display all errors
            foreach (var v in results)
                Log.Error($"    - {v.ErrorMessage}");
                    
            // All validation messages are logged before this throws, so the log holds the full
            // list while the exception carries only a summary.
            throw new Exception("Invalid Configuration object found");
        }

        // The instance is also recorded statically, so later registrations of the same type return
        // this object instead of binding again.
        services.AddSingleton(configurationType, settings);
            
        // Register the new instance
        ComposedConfiguration.Register(settings);

        Log.Debug($"  - Injecting Singleton Configuration : {configurationType.Name}");

        // Return the configuration object
        return settings;
    }
}
