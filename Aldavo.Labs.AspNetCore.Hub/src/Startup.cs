using System.Configuration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Aldavo.Labs.AspNetCore.Hub.Configurations;

namespace Aldavo.Labs.AspNetCore.Hub
{
    /// <summary>
    ///  Extension static class for <see cref="IServiceCollection"/> and <see cref="IApplicationBuilder"/> types
    /// </summary>
    public static class Startup
    {
        #region IServiceCollection Extension(s)

        /// <summary>
        ///  Configure the Application services to include all Notification / SignalR Related Services
        /// </summary>
        /// <param name="serviceCollection">The application services registry</param>
        /// <returns>The application services registry</returns>
        public static IServiceCollection AddLabsHub(this IServiceCollection serviceCollection)
        {
            // Default options leave the backplane off, giving single-server SignalR.
            return serviceCollection.AddLabsHub(new LabsHubOptions());
        }

        /// <summary>
        ///  Configure the Application services to include all Notification / SignalR Related Services
        /// </summary>
        /// <param name="serviceCollection">The application services registry</param>
        /// <param name="configureOptions">Options configure configuration</param>
        /// <returns>The application services registry</returns>
        public static IServiceCollection AddLabsHub(this IServiceCollection serviceCollection, Action<LabsHubOptions> configureOptions)
        {
            LabsHubOptions options = new LabsHubOptions();

            // The callback runs once, here at registration, so values read later at runtime are
            // not picked up.
            configureOptions(options);

            return serviceCollection.AddLabsHub(options);
        }

        /// <summary>
        ///  Configure the Application services to include all Notification / SignalR Related Services
        /// </summary>
        /// <param name="serviceCollection">The application services registry</param>
        /// <param name="configurationSection">The configurationSection to load the option from</param>
        /// <returns>The application services registry</returns>
        public static IServiceCollection AddLabsHub(
            this IServiceCollection serviceCollection,
            IConfigurationSection   configurationSection
        )
        {
            // Get returns null when the section is missing or empty, so an absent section fails at
            // startup rather than silently using defaults.
            LabsHubOptions? options = configurationSection.Get<LabsHubOptions>();

            if (options == null)
            {
                throw new ConfigurationErrorsException(
                    "No configuration found for LabsHub in provided IConfigurationSection"
                );
            }

            return serviceCollection.AddLabsHub(options);
        }

        /// <summary>
        /// All overloads end here; AddSignalR is always registered even when no backplane is used.
        /// </summary>
        public static IServiceCollection AddLabsHub(this IServiceCollection serviceCollection, LabsHubOptions options)
        {
            var builder = serviceCollection.AddSignalR();

            if (options.UseBackplane)
            {
                // Only the exact lowercase "redis" is accepted; "Redis" or a null provider reaches
                // the throw below.
                if (options.BackplaneOptions.Provider == "redis")
                {
                    // A missing Url throws at registration, so bad configuration stops startup
                    // instead of failing on first send.
                    builder.AddStackExchangeRedis(
                        options.BackplaneOptions.Url ?? throw new ConfigurationErrorsException(
                            "Invalid Redis Connection Url"
                        ),
                        (redisOptions) =>
                        {
                            // These settings are applied on top of the options parsed from the
                            // Url, so they override the same values given there.
                            redisOptions.Configuration.AbortOnConnectFail = options.BackplaneOptions.AbortOnConnectFail;
                            redisOptions.Configuration.ClientName = options.BackplaneOptions.ClientName;
                            redisOptions.Configuration.Password = options.BackplaneOptions.Password;
                        }
                    );
                }
                else
                {
                    // Reached only when a backplane is requested, so an unknown provider is never
                    // silently ignored.
                    throw new ConfigurationErrorsException(
                        "Invalid Backplane Provider : " + options.BackplaneOptions.Provider
                    );
                }
            }

            // Returned so callers can keep chaining registrations on the same collection.
            return builder.Services;
        }

        #endregion IServiceCollection Extension(s)

        #region IApplicationBuilder Extension(s)

        /// <summary>
        ///  Configure the application to map the provided <see cref="LabsHub"/> to the specified pattern
        /// </summary>
        /// <param name="builder">The web application builder</param>
        /// <param name="pattern">The expected pattern to dispatch the connect hub method</param>
        /// <typeparam name="T">The <see cref="LabsHub"/> type</typeparam>
        /// <returns>The web applicatino builder</returns>
        public static IEndpointRouteBuilder MapLabsHub<T>(
            this IEndpointRouteBuilder builder,
            string                     pattern
        )
            where T : LabsHub
        {
            // Passes an empty configure action so both overloads share the same hub mapping setup.
            return builder.MapLabsHub<T>(pattern, _ => { });
        }

        /// <summary>
        ///  Configure the application to map the provided <see cref="LabsHub"/> to the specified pattern
        /// </summary>
        /// <param name="builder">The web application builder</param>
        /// <param name="pattern">The expected pattern to dispatch the connect hub method</param>
        /// <param name="configure">Action to configure the endpoint for the given Hub</param>
        /// <typeparam name="T">The <see cref="LabsHub"/> type</typeparam>
        /// <returns>The web applicatino builder</returns>
        public static IEndpointRouteBuilder MapLabsHub<T>(
            this IEndpointRouteBuilder                 builder,
            string                                     pattern,
            Action<HubEndpointConventionBuilder> configure
        )
            where T : LabsHub
        {
            var cfg = builder.MapHub<T>(
                pattern,
                option =>
                {
                    // Connections are closed when their authentication expires, so a client cannot
                    // keep receiving messages past its token lifetime.
                    option.CloseOnAuthenticationExpiration = true;
                }
            );

            // Runs after the hub is mapped, so callers can add authorization or CORS to the hub
            // endpoint.
            configure(cfg);

            // Returns the route builder rather than the convention builder so further maps can be
            // chained.
            return builder;
        }

        #endregion IApplicationBuilder Extension(s)
    }
}
