using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Aldavo.Labs.AspNetCore.ApiDocs.Configuration;
using Swashbuckle.AspNetCore.Newtonsoft;
using Swashbuckle.AspNetCore.ReDoc;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs;

/// <summary>
/// Registration and middleware helpers that serve versioned OpenAPI documents with a ReDoc page for
/// each version.
/// </summary>
public static class Startup
{
    /// <summary>
    /// Register the OpenApi (Swagger) Document Service generation Service. Please be aware that this method must be called
    /// after the <see cref="Microsoft.Extensions.DependencyInjection.RegisterApiVersioningExtensions.AddApiVersioning"/>
    /// and <see cref="Microsoft.Extensions.DependencyInjection.RegisterVersionedApiExplorerExtensions.AddVersionedApiExplorer(Microsoft.Extensions.DependencyInjection.IServiceCollection, System.Action{Microsoft.AspNetCore.Mvc.ApiExplorer.ApiExplorerOptions})"/>
    /// </summary>
    /// <param name="services">Parent Service Collection</param>
    /// <param name="configure">Configure Action</param>
    /// <returns>Input Service Collection instance</returns>
    public static IServiceCollection AddApiDocs(this IServiceCollection services, Action<ApiDocsSettings> configure)
    {
        // The settings are built once, at registration, and then registered as a singleton.
        var settings = new ApiDocsSettings();
        configure.Invoke(settings);

        // Both overloads end up registering the same settings instance.
        return services.AddApiDocs(settings);
    }

    /// <summary>
    /// Register the OpenApi (Swagger) Document Service generation Service. Please be aware that this method must be called
    /// after the <see cref="Microsoft.Extensions.DependencyInjection.RegisterApiVersioningExtensions.AddApiVersioning"/>
    /// and <see cref="Microsoft.Extensions.DependencyInjection.RegisterVersionedApiExplorerExtensions.AddVersionedApiExplorer(Microsoft.Extensions.DependencyInjection.IServiceCollection, System.Action{Microsoft.AspNetCore.Mvc.ApiExplorer.ApiExplorerOptions})"/>
    /// </summary>
    /// <param name="services">Parent Service Collection</param>
    /// <param name="settings">Api Docs Settings</param>
    /// <returns>Input Service Collection instance</returns>
    public static IServiceCollection AddApiDocs(this IServiceCollection services, ApiDocsSettings settings)
    {
        // A singleton, so ConfigureSwaggerOptions and UseApiDocs read the same instance.
        services.AddSingleton(settings);
        
        // Transient, so the version provider is resolved only when the Swagger options are first
        // built.
        services.AddTransient<IConfigureOptions<SwaggerGenOptions>, ConfigureSwaggerOptions>();
        services.AddSwaggerGen();
        // Schemas follow Newtonsoft serializer settings rather than System.Text.Json.
        services.AddSwaggerGenNewtonsoftSupport();
        return services;
    }

    /// <summary>
    /// Register into the Application Builder all the required middlewares to expose
    /// the Version-Configured Open Api (Swagger) and ReDoc.
    /// </summary>
    /// <remarks>
    /// This API is also bound to the "Routing" Mechanism and it cannot be registered
    /// before the <see cref="Microsoft.AspNetCore.Builder.UseRoutingExtensions.UseRouting"/>
    /// methods is called.
    /// </remarks>
    /// <param name="builder">Application Builder</param>
    /// <returns>Input Application Builder instance</returns>
    public static IApplicationBuilder UseApiDocs(this IApplicationBuilder builder)
    {
        // Retrieve the required Services
        var versionDescriptionProvider = builder.ApplicationServices.GetRequiredService<IApiVersionDescriptionProvider>();
        // GetRequiredService throws if AddApiDocs was not called first.
        var apiSettings                = builder.ApplicationServices.GetRequiredService<ApiDocsSettings>();
        
        // Register the Open API (Swagger) UI
        builder.UseSwagger(o => { o.RouteTemplate = (!string.IsNullOrEmpty(apiSettings.RoutePrefix) ? "/" + apiSettings.RoutePrefix : "") + "/docs/{documentName}/openapi.json"; });

        // Register the ReDoc UI
        foreach (var versionDescription in versionDescriptionProvider.ApiVersionDescriptions)
            builder.UseReDoc(o =>
            {
                // This path must line up with the Swagger route template. For example, RoutePrefix
                // "api" and group "v1" give the page "api/docs/v1" and the spec
                // "/api/docs/v1/openapi.json".
                o.RoutePrefix   = (!string.IsNullOrEmpty(apiSettings.RoutePrefix) ? apiSettings.RoutePrefix + "/" : "") + "docs/" + versionDescription.GroupName;
                o.DocumentTitle = apiSettings.Title + " " + versionDescription.GroupName.ToUpperInvariant() + " Docs";
                // A relative URL, so it resolves against the page path to this version's
                // openapi.json.
                o.SpecUrl       = "openapi.json";
                o.InjectStylesheet("https://cdn.aldavo.example/fonts/brand.css", "screen");
                o.ConfigObject.RequiredPropsFirst = true;
                o.ConfigObject.NativeScrollbars = true;
                o.ConfigObject.SortPropsAlphabetically = true;

                // A custom action runs after the defaults, so it can override them.
                // AdditionalItems is reassigned below, so any entries the action puts there are
                // replaced.
                apiSettings.ConfigureReDocAction?.Invoke(o);
                o.ConfigObject.AdditionalItems = new Dictionary<string, object?>
                {
                    { "expandResponses", "200" },
                    { "sortEnumValuesAlphabetically", true },
                    { "sortTagsAlphabetically", true },
                    { "theme", new Dictionary<string, object>
                    {
                        {
                            "typography", new Dictionary<string, object>
                            {
                                {
                                    "fontFamily", "Univia Pro"
                                },
                                {
                                    "headings", new Dictionary<string, string>
                                    {
                                        { "fontFamily", "Univia Pro" },
                                        { "fontWeight", "600" }
                                    }
                                }
                            }
                        },
                        {
                            "logo", new Dictionary<string, string>
                            {
                                { "maxHeight", "128px" },
                                { "maxWidth", "164px" },
                                { "gutter", "20px" }
                            }
                        }
                    } }
                };
            });
        return builder;
    }
}
