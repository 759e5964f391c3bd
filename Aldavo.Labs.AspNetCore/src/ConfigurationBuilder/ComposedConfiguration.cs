using System.Collections.Generic;

namespace Aldavo.Labs.AspNetCore.ConfigurationBuilder;

using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;

using static Aldavo.Labs.Utilities.Guard.Guard;

/// <summary>
///     Registration of the Configuration and helper methods to retrieve configuration values registered in a
///     <see cref="ServiceProvider" />.
/// </summary>
[PublicAPI]
public static class ComposedConfiguration
{
    /// <summary>
    ///     Registered configurations
    /// </summary>
    private static readonly List<object> InjectedConfiguration = new();
    
    /// <summary>
    ///     Register a Configuration
    /// </summary>
    /// <param name="configuration">configuration object</param>
    internal static void Register(object configuration) => InjectedConfiguration.Add(configuration);

    /// <summary>
    ///     Gets a specific configuration object
    /// </summary>
    /// <param name="_">Service collection to open the scope</param>
    /// <typeparam name="T">Generic configuration type</typeparam>
    /// <returns>an instance of the requested configuration object</returns>
    /// <exception cref="NullReferenceException">if the configuration for the requested type is not found</exception>
    internal static T GetConfigurationFor<T>()
        => (T)Against.Null(InjectedConfiguration.FirstOrDefault(t => t.GetType() == typeof(T)));

    /// <inheritdoc cref="GetConfigurationFor{T}()" />
    public static T GetConfigurationFor<T>(this IServiceCollection _) => GetConfigurationFor<T>();
};
