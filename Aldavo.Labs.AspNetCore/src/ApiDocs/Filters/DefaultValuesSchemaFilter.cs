using System.ComponentModel;
using System.Reflection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Filters;

/// <summary>
/// Represents the Swagger/Swashbuckle schema filter that applies the description and the
/// deprecation declared on the member.
/// </summary>
internal class DefaultValuesSchemaFilter : ISchemaFilter
{
    /// <inheritdoc />
    public void Apply(OpenApiSchema schema, SchemaFilterContext context)
    {
        // An attribute description replaces any text taken from the XML comments.
        if (context.MemberInfo?.GetCustomAttribute<DescriptionAttribute>() is { } descr)
            schema.Description = descr.Description;
        
        // Runs after the description step, so an obsolete message wins over the Description
        // attribute.
        if (context.MemberInfo?.GetCustomAttribute<ObsoleteAttribute>() is { } obsolete)
        {
            // Deprecation is only ever added here, never cleared.
            schema.Deprecated  |= true;
            // When the message is null, the description set above is kept.
            schema.Description =  obsolete.Message ?? schema.Description;
        }
    }
}
