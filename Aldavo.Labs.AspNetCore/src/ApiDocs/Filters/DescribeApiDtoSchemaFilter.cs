using System.Reflection;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;
using Aldavo.Labs.AspNetCore.ApiDocs.Extensions;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Filters;

/// <summary>
/// Represents the Swagger/Swashbuckle schema filter that marks API response Dtos with their
/// name and namespace extensions.
/// </summary>
public class DescribeApiDtoSchemaFilter : ISchemaFilter
{
    /// <inheritdoc />
    public void Apply(OpenApiSchema schema, SchemaFilterContext context)
    {
        // Check whether the model is an API Response Dto
        if(context.Type.GetCustomAttribute<ApiResponseDtoAttribute>() is null)
            return;
        
        // Check whether th model has a Namespace
        if(string.IsNullOrEmpty(context.Type.Namespace))
            throw new Exception("Found a Dto without a namespace " + context.Type.FullName);
        
        // Add the Object Schema Extensions 
        schema.Extensions.Add("x-api-response-dto", new OpenApiBoolean(true));
        // The extension keys must be unique per schema, since Add throws if a filter runs twice on
        // the same schema.
        schema.Extensions.Add("x-element-name", new OpenApiString(context.Type.Name));
        // The namespace must not be empty; that was checked above, before the extensions were
        // added.
        schema.Extensions.Add("x-element-namespace", new OpenApiString(context.Type.GetRelativeNamespacePath()));
    }
}
