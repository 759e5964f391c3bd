/*
 * Reports which hosting environment the process runs in, reading environment variables once when
 * the class is first used and comparing names without regard to case. It also has a reflection
 * helper that lists loaded types assignable to a given type.
 */
using Microsoft.Extensions.Hosting;

namespace Aldavo.Labs.AspNetCore;

using System.Reflection;

public static class AspNetCoreApp {
    private const string DotNetEnvironment = "DOTNET_ENVIRONMENT";
    private const string AspNetCoreEnvironment = "ASPNETCORE_ENVIRONMENT";

    /// <summary>
    /// DOTNET_ENVIRONMENT wins over ASPNETCORE_ENVIRONMENT. With neither set the value is
    /// Production, so IsProduction is true by default.
    /// </summary>
    private static readonly string CurrentEnvironment =
        Environment.GetEnvironmentVariable(DotNetEnvironment) ??
        Environment.GetEnvironmentVariable(AspNetCoreEnvironment) ??
        Environments.Production;


    public static bool IsDevelopment() {
        return EnvironmentComparison(Environments.Development);
    }

    public static bool IsProduction() {
        return EnvironmentComparison(Environments.Production);
    }

    public static bool IsStaging() {
        return EnvironmentComparison(Environments.Staging);
    }
    private static bool EnvironmentComparison(string test) {
        return string.Equals(CurrentEnvironment, test, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The result includes T itself and abstract types, because only assignability is tested.
    /// </summary>
    private static IEnumerable<Type> GetImplementationsOf<T>() {
        return AppDomain
            .CurrentDomain
            .GetAssemblies()
            .SelectMany(a => a.GetTypes())
            .Where(t => t.IsAssignableTo(typeof(T)));
    }
}
