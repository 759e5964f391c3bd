using System.Diagnostics.CodeAnalysis;
using Aldavo.Labs.Utilities.Guard;

namespace Aldavo.Labs.AspNetCore.ConfigurationBuilder;

/// <summary>
///     Static object that collect the configuration injected during the Dependency Injection
///     process. It can then be able to retrieve the object injected. The object are converted
///     dynamically into their type (Not as string)
/// </summary>
/// <remarks>
///     This object break the concept of Dependency Injection as the instance are retrieved
///     statically in the code. It is better to use the core concept of the library more that
///     this object !
/// </remarks>
public static class ComposedConfiguration
{
    /// <summary>
    ///     Internal array of configurations as objects 
    /// </summary>
    private static readonly List<object> InjectedConfigurations = new();

    /// <summary>
    ///     Internal method that collect the object.
    /// </summary>
    /// <param name="configuration"></param>
    internal static void Register(object configuration)
    {
        // Nothing to do more than registering the given object
        InjectedConfigurations.Add(configuration);
    }
    
    /// <summary>
    ///     Try to retrieve the configuration object as the given Type.
    /// </summary>
    /// <typeparam name="T">
    ///     Type of the object to retrieve
    /// </typeparam>
    /// <returns>
    ///     The object as the given type. The method throw an exception if the object
    ///     has not been found.
    /// </returns>
    public static T GetConfigurationFor<T>()
        => (T)GetConfigurationFor(typeof(T));

    /// <summary>
    ///     Try to retrieve the configuration object as the given Type.
    /// </summary>
    /// <returns>
    ///     The object as the given type. The method throw an exception if the object
    ///     has not been found.
    /// </returns>
    public static object GetConfigurationFor(Type type)
        // Try to locate the object, or device an exception
        => Guard.Against.Null(
            InjectedConfigurations.FirstOrDefault(t => t.GetType() == type)
        );

    /// <summary>
    ///     Try to retrieve the configuration object as the given Type
    /// </summary>
    /// <param name="configuration">
    ///     Output parameter for the retrieved object. It will only be set if the
    ///     object exists and will be null otherwise
    /// </param>
    /// <typeparam name="T">
    ///     Type of the object to retrieve
    /// </typeparam>
    /// <returns>
    ///     True if the object has been retrieved successfully, false otherwise 
    /// </returns>
    public static bool TryGetConfigurationFor<T>([NotNullWhen(true)] out T? configuration)
    {
        // Any failure from the lookup, including the null guard when no instance of exactly this
        // type was registered, is turned into a false result here instead of an exception.
        try
        {
            // The match is on the exact runtime type, so asking for a base class or an interface
            // of a registered object finds nothing and then lands in the catch block.
            configuration = GetConfigurationFor<T>();
            // GetConfigurationFor already throws when nothing is found, so this null check only
            // guards the cast result for nullable T.
            return configuration is not null;
        }
        catch
        {
            // Reset the out parameter and return failure
            configuration = default;
            return false;
        }
    }

    /// <summary>
    ///     Try to retrieve the configuration object as the given Type
    /// </summary>
    /// <param name="type">
    ///     The type to retrieve
    /// </param>
    /// <param name="configuration">
    ///     Output parameter for the retrieved object. It will only be set if the
    ///     object exists and will be null otherwise
    /// </param>
    /// <returns>
    ///     True if the object has been retrieved successfully, false otherwise 
    /// </returns>
    public static bool TryGetConfigurationFor(Type type, [NotNullWhen(true)] out object? configuration)
    {
        // Same contract as the generic overload: a missing type never throws to the caller, it
        // only returns false with a null out value.
        try
        {
            // Startup calls this before binding, so a type that is already registered is returned
            // as is and is never bound or registered a second time.
            configuration = GetConfigurationFor(type);
            return true;
        }
        catch
        {
            // Reset the out parameter and return failure
            configuration = null;
            return false;
        }
    }
}
