/*
 * Registers the JSON serializer with dependency injection, and the two convenience overloads build
 * options and pass them to the third.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Options;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer;

public static class Startup
{
    public static JsonSerializerServiceOptions AddJsonSerializer(this IServiceCollection services) =>
        services.AddJsonSerializer(static _ => { });

    public static JsonSerializerServiceOptions AddJsonSerializer(
        this IServiceCollection services, Action<JsonSerializerServiceOptions> configure)
    {
        var options = new JsonSerializerServiceOptions();
        configure(options);
        return services.AddJsonSerializer(options);
    }

    public static JsonSerializerServiceOptions AddJsonSerializer(
        this IServiceCollection services, JsonSerializerServiceOptions serviceOptions)
    {
        // TryAdd keeps the first registration, so on a repeat call the returned options are not
        // the ones the container uses.
        services.TryAddSingleton(serviceOptions);
        // Registered as transient, so each resolved serializer gets the singleton options.
        services.TryAddTransient<IJsonSerializer, JsonSerializer>();
        return serviceOptions;
    }
}
