using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Example.Docs;

/// <summary>
/// Lists the SignalR hubs, which the OpenAPI document cannot describe, in its "x-hubs" extension.
/// </summary>
public class HubsDocumentFilter : IDocumentFilter
{
    private readonly string[] _hubPaths;

    public HubsDocumentFilter(string[] hubPaths) => _hubPaths = hubPaths;

    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        OpenApiArray hubs = new();
        hubs.AddRange(_hubPaths.Select(path => new OpenApiString(path)));
        swaggerDoc.Extensions["x-hubs"] = hubs;
    }
}
