/*
 * Builds the OpenAPI schema for a domain exception and keeps it in the shared schema repository
 * under the exception's simple type name. The first call for a type adds the definition, and later
 * calls only return a reference to it.
 */
using System.Collections.Generic;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.Exceptions;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Extensions
{
    internal static class OperationFilterContextExtensions
    {
        internal static OpenApiSchema EnsureDomainExceptionSchemaAndGetRef(this OperationFilterContext context, BaseDomainException exceptionInstance)
        {
            // The key is the type name without namespace, and a stored null entry is treated as
            // missing.
            if (context.SchemaRepository.Schemas.TryGetValue(exceptionInstance.GetType().Name, out var schema) && schema != null)
            {
                // A reference, as AddDefinition returns below, so the shared definition is not inlined.
                return new OpenApiSchema { Reference = new OpenApiReference { Type = ReferenceType.Schema, Id = exceptionInstance.GetType().Name } };
            }

            // The defaults carry this instance's values, e.g. an exception with StatusCode
            // NotFound gets statusCode default 404, and no other properties are allowed.
            var exceptionSchema = new OpenApiSchema
            {
                Title                 = exceptionInstance.Title,
                Description           = exceptionInstance.Detail,
                Type                  = "object",
                Properties = new Dictionary<string, OpenApiSchema>
                {
                    { "title", new OpenApiSchema{Type = "string", Default = new OpenApiString(exceptionInstance.Title)} },
                    { "detail", new OpenApiSchema{Type = "string", Default = new OpenApiString(exceptionInstance.Detail)} },
                    { "statusCode", new OpenApiSchema{Type = "integer", Default = new OpenApiInteger((int)exceptionInstance.StatusCode)} }
                },
                AdditionalPropertiesAllowed = false
            };

            // AddDefinition stores the full schema and hands back a reference to it.
            return context.SchemaRepository.AddDefinition(exceptionInstance.GetType().Name, exceptionSchema);
        }
    }
}
