using System.ComponentModel;
using System.Reflection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Filters;

/// <summary>
/// Represents the Swagger/Swashbuckle parameter filter that applies the description and the
/// deprecation declared on the parameter property.
/// </summary>
internal class DefaultValuesParameterFilter : IParameterFilter
{
    /// <inheritdoc />
    public void Apply(OpenApiParameter parameter, ParameterFilterContext context)
    {
        // Parse the Description Attribute (if any)
        if (context.PropertyInfo?.GetCustomAttribute<DescriptionAttribute>() is { } descr)
            parameter.Description = descr.Description;

        // Parse the Obsolete Attribute (if any)
        if (context.PropertyInfo?.GetCustomAttribute<ObsoleteAttribute>() is { } obsolete)
        {
            // Deprecation is only ever added here, never cleared.
            parameter.Deprecated  |= true;
            // The obsolete message, when present, replaces the Description attribute text read
            // above.
            parameter.Description =  obsolete.Message ?? parameter.Description;
        }
    }
}
