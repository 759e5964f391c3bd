/*
 * Registers API versioning and then one of three MVC service sets. Each set gets the same routing
 * conventions and then the caller's own options callback.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Versioning;
using Microsoft.Extensions.DependencyInjection;
using Aldavo.Labs.AspNetCore.EndpointRouting.Configuration;
using Aldavo.Labs.AspNetCore.EndpointRouting.Extensions;

namespace Aldavo.Labs.AspNetCore.EndpointRouting;

public static partial class Startup {
    /// <summary>
    /// Version 1.0, the same version that [ApiVersion("1")] on EndpointBase declares.
    /// </summary>
    private static readonly ApiVersion DefaultApiVersion = new ApiVersion(1, 0);

    public static IMvcBuilder AddEndpointRoutingControllers(
        this IServiceCollection services,
        EndpointRoutingMode mode,
        string rootNamespace,
        string routePrefix,
        Action<MvcOptions>? configureMvcOptions = null) {
        // Api Versioning
        AddEndpointVersioning(services);

        // The mode chooses API controllers only, controllers with views, or full MVC with Razor
        // Pages. Each branch returns its IMvcBuilder so the caller can chain further setup.
        switch (mode) {
            case EndpointRoutingMode.ControllersOnly:
                return services.AddControllers(
                    options => {
                        // The routing conventions are added first, so the caller's callback runs
                        // after them and can inspect or add to options.Conventions.
                        options.ConfigureRoutingOptions(rootNamespace, routePrefix);
                        configureMvcOptions?.Invoke(options);
                    }
                );

            case EndpointRoutingMode.ControllersWithView:
                return services.AddControllersWithViews(options => {
                        options.ConfigureRoutingOptions(rootNamespace, routePrefix);
                        configureMvcOptions?.Invoke(options);
                    }
                );

            case EndpointRoutingMode.Mvc:
                return services
                    .AddMvc(options => {
                            options.ConfigureRoutingOptions(rootNamespace, routePrefix);
                            configureMvcOptions?.Invoke(options);
                        }
                    );

            default:
                // Any mode value outside the three named cases throws, for example an integer cast
                // to the enum.
                throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
    }
}
