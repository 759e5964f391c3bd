using Microsoft.Extensions.DependencyInjection;

namespace Aldavo.Labs.AspNetCore.EndpointRouting;

public static partial class Startup {
    /// <summary>
    /// Versions the endpoints, reports the versions in the responses and lists one API explorer
    /// group per version ("v1"), with the version written into the URLs.
    /// </summary>
    private static void AddEndpointVersioning(IServiceCollection services) {
        services.AddApiVersioning(options => {
            options.DefaultApiVersion = DefaultApiVersion;
            options.AssumeDefaultVersionWhenUnspecified = true;
            options.ReportApiVersions = true;
        });

        services.AddVersionedApiExplorer(options => {
            options.GroupNameFormat = "'v'VVV";
            options.SubstituteApiVersionInUrl = true;
        });
    }
}
