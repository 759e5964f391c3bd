/*
 * Helpers for Swashbuckle OpenAPI generation: they decide whether an endpoint needs
 * authentication, derive a section and tag from a controller's namespace, attach a security
 * requirement, and document domain exceptions as JSON error responses. For an exception,
 * AddDomainExceptionResponse creates an instance of the type. EnsureDomainExceptionSchemaAndGetRef
 * then builds a schema from that instance's values, or reuses one already in the context's
 * SchemaRepository. AddResponse files the result under the instance's status code, so repeated
 * codes are merged rather than overwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.ApiDocs.Models;
using Aldavo.Labs.AspNetCore.EndpointRouting.Attributes;
using Aldavo.Labs.AspNetCore.Exceptions;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs;

internal static class Extensions
{
    /// <summary>
    /// The match is on the exact runtime type, so metadata whose type derives from
    /// AllowAnonymousAttribute does not count, and the endpoint is still reported as requiring
    /// authentication.
    /// </summary>
    internal static bool IsAuthenticationRequired(this ApiDescription apiDescription) =>
        apiDescription.ActionDescriptor.EndpointMetadata.FirstOrDefault(m =>
            m.GetType() == typeof(AllowAnonymousAttribute)) is null;

    /// <summary>
    /// Anything other than a controller action, such as a page or other descriptor, gets an
    /// ActionDescriptionCategory with no values set here.
    /// </summary>
    internal static ActionDescriptionCategory GetCategory(this ActionDescriptor actionDescriptor)
    {
        if (actionDescriptor is not ControllerActionDescriptor controllerActionDescriptor)
            return new ActionDescriptionCategory();

        // A NamespaceAttribute on the controller class takes precedence over the class's real
        // namespace, so grouping can be changed without moving the class.
        string? controllerNamespace = controllerActionDescriptor.ControllerTypeInfo
            .GetCustomAttribute<NamespaceAttribute>()?.Namespace ?? controllerActionDescriptor.ControllerTypeInfo.Namespace;
        
        // A controller in the global namespace lands here and is left uncategorised.
        if (string.IsNullOrEmpty(controllerNamespace))
            return new ActionDescriptionCategory();
        
        // The FriendlyName prefix is stripped only at the start, every "Endpoints." segment
        // anywhere. With FriendlyName "Shop", "Shop.Endpoints.Orders.Items" gives ["Orders", "Items"].
        string[] namespaceParts = (controllerNamespace.StartsWith(AppDomain.CurrentDomain.FriendlyName + ".", StringComparison.Ordinal)
                ? controllerNamespace[(AppDomain.CurrentDomain.FriendlyName.Length + 1)..]
                : controllerNamespace)
            .Replace("Endpoints.", "")
            .Split('.');

        string? section = namespaceParts.FirstOrDefault();
        // When only one segment remains, for example ["Orders"], MainTag becomes "Orders -
        // Miscellaneous" and Section is "Orders".
        string? mainTag = namespaceParts.ElementAtOrDefault(1);
        return new ActionDescriptionCategory
        {
            Section = section ?? string.Empty,
            MainTag = mainTag ?? $"{section} - Miscellaneous"
        };
    }

    /// <summary>
    /// The reference only names a scheme by ConfigureSwaggerOptions.AuthenticationMethod, so a
    /// security scheme with that same id must be defined in the document. The empty array means no
    /// scopes are demanded.
    /// </summary>
    internal static void AddDefaultAuthenticationRequirement(this OpenApiOperation operation) =>
        operation.Security.Add(new OpenApiSecurityRequirement
        {
            {
                new OpenApiSecurityScheme
                {
                    Reference = new OpenApiReference
                    {
                        Type = ReferenceType.SecurityScheme,
                        Id = ConfigureSwaggerOptions.AuthenticationMethod
                    }
                },
                Array.Empty<string>()
            }
        });

    internal static OpenApiSchema EnsureDomainExceptionSchemaAndGetRef(
        this OperationFilterContext context,
        BaseDomainException exceptionInstance
    )
    {
        // Schemas are keyed by the simple type name. Exception types with the same name in
        // different namespaces share whichever schema was registered first.
        // A schema already stored is answered with a reference too, so it is not inlined.
        if (context.SchemaRepository.Schemas.TryGetValue(exceptionInstance.GetType().Name, out OpenApiSchema? existingSchema) && existingSchema is not null)
            return new OpenApiSchema { Reference = new OpenApiReference { Type = ReferenceType.Schema, Id = exceptionInstance.GetType().Name } };

        // The title, detail and status code of the sample instance become default values, so the
        // documentation shows the concrete error body this exception produces.
        var propertySchema = new OpenApiSchema
        {
            Title = exceptionInstance.Title,
            Description = exceptionInstance.Detail,
            Type = "object",
            Properties = new Dictionary<string, OpenApiSchema>
            {
                ["title"] = new()
                {
                    Type = "string",
                    Default = new OpenApiString(exceptionInstance.Title)
                },
                ["detail"] = new()
                {
                    Type = "string",
                    Default = new OpenApiString(exceptionInstance.Detail)
                },
                ["statusCode"] = new()
                {
                    Type = "integer",
                    Default = new OpenApiInteger((int)exceptionInstance.StatusCode)
                }
            },
            AdditionalPropertiesAllowed = false
        };

        // AddDefinition stores the full schema under the type name and hands back a reference to
        // it, matching what the early return gives for later calls.
        return context.SchemaRepository.AddDefinition(exceptionInstance.GetType().Name, propertySchema);
    }

    internal static void AddResponse(this OpenApiOperation operation, HttpStatusCode statusCode, OpenApiSchema schema)
    {
        var statusCodeString = ((int)statusCode).ToString();
        // A second error sharing a status code joins the existing oneOf list. This expects the
        // earlier entry to carry an application/json schema with a oneOf list, as the branch below
        // creates.
        if (operation.Responses.ContainsKey(statusCodeString))
        {
            operation.Responses[statusCodeString].Content["application/json"].Schema.OneOf.Add(schema);
            return;
        }

        // The description is the enum member name, so 404 yields "NotFound".
        operation.Responses.Add(statusCodeString, new OpenApiResponse
        {
            Description = Enum.GetName(typeof(HttpStatusCode), statusCode),
            Content = new Dictionary<string, OpenApiMediaType>
            {
                ["application/json"] = new()
                {
                    Schema = new OpenApiSchema { OneOf = new List<OpenApiSchema> { schema } }
                }
            }
        });
    }
    
    internal static void AddDomainExceptionResponse<T>(
        this OpenApiOperation operation,
        OperationFilterContext context,
        string? description = null
    ) where T : BaseDomainException => AddDomainExceptionResponse(operation, typeof(T), context, description);

    internal static void AddDomainExceptionResponse(
        this OpenApiOperation operation,
        Type exceptionType,
        OperationFilterContext context,
        string? description = null
    )
    {
        // The exception type needs a public parameterless constructor for Activator.CreateInstance
        // to succeed. A type that does not derive from BaseDomainException is skipped, and no
        // response is added.
        if (Activator.CreateInstance(exceptionType) is not BaseDomainException exceptionInstance)
            return;

        OpenApiSchema exceptionSchema = context.EnsureDomainExceptionSchemaAndGetRef(exceptionInstance);
        operation.AddResponse(exceptionInstance.StatusCode, exceptionSchema);
    }
}
