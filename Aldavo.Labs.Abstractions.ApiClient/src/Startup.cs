/*
 * Registers a typed ApiClient with the HttpClient factory and sets up its HttpClient from a
 * TSettings object resolved from the container. That object must already be registered, because it
 * is fetched each time the factory configures a client.
 */
using System;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Net.Http.Headers;
using Aldavo.Labs.Abstractions.ApiClient.Configuration;

namespace Aldavo.Labs.Abstractions.ApiClient;

public static class Startup
{
    public static IServiceCollection AddApiClient<TClient, TSettings>(this IServiceCollection services)
        where TClient : ApiClient<TSettings>
        where TSettings : IApiClientSettings
        => AddApiClient<TClient, TSettings>(services, static (_, _) => { });

    public static IServiceCollection AddApiClient<TClient, TSettings>(this IServiceCollection services, Action<TSettings, HttpClient> configure)
        where TClient : ApiClient<TSettings>
        where TSettings : IApiClientSettings
    {
        services.AddHttpClient<TClient>((serviceProvider, builder) =>
        {
            TSettings setting       = serviceProvider.GetRequiredService<TSettings>();
            UriBuilder    uriBuilder    = new(setting.Host);

            builder.BaseAddress = uriBuilder.Uri;
            builder.DefaultRequestHeaders.Add(HeaderNames.UserAgent, string.IsNullOrEmpty(setting.UserAgent) ? ApiClient<TSettings>.DefaultUserAgent : setting.UserAgent);
            builder.DefaultRequestHeaders.Add(HeaderNames.Accept, "*/*");

            // Headers.Add appends, so a name given here that is already set adds a second value.
            foreach ((string? key, string? value) in setting.Headers)
                builder.DefaultRequestHeaders.Add(key, value);

            // Runs last, so the callback can override any default set above.
            configure.Invoke(setting, builder);
        });

        return services;
    }
}
