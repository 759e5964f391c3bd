using Microsoft.Extensions.DependencyInjection;
using Aldavo.Labs.Abstractions.ApiClient;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder;
using Aldavo.Labs.Services.Serializer.JsonSerializer;

namespace Aldavo.Brinebex.Identity.Client;

public static class Startup
{
    /// <summary>
    /// Registers the "BrinebexIdentity" settings, the JSON serializer and the
    /// <see cref="BrinebexIdentityClient"/>. The configuration must have been built first.
    /// </summary>
    public static IServiceCollection AddBrinebexIdentityClient(this IServiceCollection services)
    {
        services.RegisterConfigurationFor<BrinebexIdentityClientSettings>();
        services.AddJsonSerializer();
        services.AddApiClient<BrinebexIdentityClient, BrinebexIdentityClientSettings>();
        return services;
    }
}
