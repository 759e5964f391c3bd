using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder;
using Aldavo.Labs.AspNetCore.Cors.Configuration;

namespace Aldavo.Labs.AspNetCore.Cors;

/// <summary>
///   Provide common extensions to setup the CORS RuleSets
/// </summary>
public static class Startup
{
    /// <summary>
    ///   Default policy name used by the Helper Methods
    /// </summary>
    public const string DefaultCorsPolicy = "DefaultCorsPolicy";

    /// <summary>
    ///   Inject a default CORS Layer. With the usage of this method the UseCorsPolicy, the
    ///   Default CORS will be used.
    /// </summary>
    /// <param name="serviceCollection">Parent Service Collection</param>
    /// <returns>Input Service Collection instance</returns>
    public static IServiceCollection AddCorsPolicy(this IServiceCollection serviceCollection)
    {
        // Binds the "Cors" section before the default policy reads it, so the settings are in
        // place when the policy is built.
        serviceCollection.RegisterConfigurationFor<CorsSettings>();
        // The default policy is the one UseCorsPolicy() looks up, so both must keep using
        // DefaultCorsPolicy.
        serviceCollection.AddCorsPolicy(DefaultCorsPolicy);
        return serviceCollection;
    }

    /// <summary>
    ///   Inject a specific CORS ruleSet that can be used selectively in the application.
    /// </summary>
    /// <param name="serviceCollection">Parent Service Collection</param>
    /// <param name="policyName">Name of the Policy Set</param>
    /// <returns>Input Service Collection instance</returns>
    public static IServiceCollection AddCorsPolicy(this IServiceCollection serviceCollection, string policyName)
    {
        // Settings are read once here, when the service is registered, so later changes to the
        // configuration do not reach this policy.
        var corsSettings = ComposedConfiguration.GetConfigurationFor<CorsSettings>();

        // Register the Policy Name
        InjectedPolicies.Add(policyName);
        // Every rule below works the same way: an empty list from the settings opens that
        // dimension to any value, and a filled list narrows it to exactly those values.
        return serviceCollection.AddCors(options => options.AddPolicy(policyName, policy =>
        {
            // ---------------------------------------------------------------------------
            //  HEADERS
            // ---------------------------------------------------------------------------
            if (!corsSettings.AllowedHeaders.Any())
                policy.AllowAnyHeader();
            else
                policy.WithHeaders(corsSettings.AllowedHeaders);

            // ---------------------------------------------------------------------------
            //  METHODS
            // ---------------------------------------------------------------------------
            if (!corsSettings.AllowedMethods.Any())
                policy.AllowAnyMethod();
            else
                policy.WithMethods(corsSettings.AllowedMethods);

            // ---------------------------------------------------------------------------
            //  ORIGINS
            // ---------------------------------------------------------------------------
            if (!corsSettings.AllowedOrigins.Any())
                policy.AllowAnyOrigin();
            else
                policy.WithOrigins(corsSettings.AllowedOrigins);

            // ---------------------------------------------------------------------------
            //  CREDENTIALS
            // ---------------------------------------------------------------------------
            if (!corsSettings.AllowCredentials)
                policy.DisallowCredentials();
            else
                policy.AllowCredentials();

            // ---------------------------------------------------------------------------
            //  SUBDOMAINS
            // ---------------------------------------------------------------------------
            if (corsSettings.AllowedOrigins.Any(o => o.Contains('*')))
                policy.SetIsOriginAllowedToAllowWildcardSubdomains();
        }));
    }

    /// <summary>
    ///   Apply all the default rules for the Cross-Origin Resource Sharing (CORS) limitations.
    ///   For more information, please refer to
    ///   https://developer.mozilla.org/it/docs/Web/HTTP/CORS
    /// </summary>
    /// <param name="builder">Application Builder</param>
    /// <returns>Input Application Builder instance</returns>
    public static IApplicationBuilder UseCorsPolicy(this IApplicationBuilder builder)
        => builder.UseCorsPolicy(DefaultCorsPolicy);

    /// <summary>
    ///   Apply all the default rules for the Cross-Origin Resource Sharing (CORS) limitations.
    ///   For more information, please refer to
    ///   https://developer.mozilla.org/it/docs/Web/HTTP/CORS
    /// </summary>
    /// <param name="builder">Application Builder</param>
    /// <param name="policyName">Policy Name</param>
    /// <returns>Input Application Builder instance</returns>
    public static IApplicationBuilder UseCorsPolicy(this IApplicationBuilder builder, string policyName)
    {
        // Check whether the policy has been registered
        if (!InjectedPolicies.Contains(policyName))
            throw new Exception(
                $"Invalid PolicyName '{policyName}'. Injected policies are {string.Join(", ", InjectedPolicies)}");

        // Register the Policy
        builder.UseCors(policyName);
        // Return the same builder so that pipeline registrations can be chained.
        return builder;
    }

    /// <summary>
    /// Shared by the whole process and keyed by policy name, so adding the same name twice keeps
    /// one entry. The set holds only names added through AddCorsPolicy.
    /// </summary>
    private static readonly HashSet<string> InjectedPolicies = new();
}
