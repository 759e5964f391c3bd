using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.ApiDocs.Extensions;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Filters;

/// <summary>
/// Represents the Swagger/Swashbuckle operation filter used to fill in the default summary, tags,
/// deprecation, authentication and parameter data of each operation.
/// </summary>
internal class DefaultValuesOperationFilter : IOperationFilter
{
    /// <inheritdoc />
    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        // Process description of current operator
        var apiDescription    = context.ApiDescription;
        // The OR assignment keeps an operation deprecated if an earlier step already marked it,
        // and only adds the flag here.
        operation.Deprecated      |= apiDescription.IsDeprecated();
        // The null-forgiving operator assumes every documented action yields API attributes; if it
        // yields null, the next read throws.
        var actionDescriptor       = apiDescription.ActionDescriptor.GetApiAttributes()!;
        
        // Inject the required data into the Open API description
        operation.OperationId ??= $"{context.MethodInfo.DeclaringType?.FullName}.{context.MethodInfo.Name}";
        // The XML summary becomes the description, and the summary is replaced by the action name.
        operation.Description =  operation.Summary;
        // The "??" applies only when Name is null, so an empty Name stays empty and the route is
        // not used.
        operation.Summary     =  actionDescriptor.Name ?? "/" + apiDescription.RelativePath;
        // Replaces all the tags with a single main tag, which groups the operation under one
        // heading.
        operation.Tags        =  new List<OpenApiTag> { new() { Name = actionDescriptor.MainTag } };
        
        // Keep only the JSON content of each response
        foreach (var (_, response) in operation.Responses)
            response.Content = response.Content
                                       .Where(c => c.Key == "application/json")
                                       .ToDictionary(v => v.Key, v => v.Value);

        // Enable Authentication Methods if required by the Endpoint
        if(apiDescription.IsAuthenticationRequired())
            operation.AddDefaultAuthenticationRequirement();

        // Process each available parameter
        if(operation.Parameters is null)
            return;

        // Each OpenAPI parameter is matched to its API parameter description by name only.
        foreach (var parameter in operation.Parameters)
        {
            // Only the first match is used when several descriptions share a name. If none
            // matches, the parameter keeps its current description and required flag.
            var description = apiDescription.ParameterDescriptions.FirstOrDefault(p => p.Name == parameter.Name);
            // An existing description is never overwritten here.
            parameter.Description ??= description?.ModelMetadata?.Description;
            // This can only turn the required flag on, never turn it off.
            parameter.Required    |= description?.IsRequired ?? false;
        }
    }
}
