/*
 * Adds security requirements and error responses to an OpenAPI operation.
 * AddDomainExceptionResponse creates an exception instance, gets a schema reference through
 * EnsureDomainExceptionSchemaAndGetRef, and passes it to AddResponse, which files it under the
 * instance's status code. Several exceptions with the same status code end up as alternatives in
 * one oneOf list.
 */
using System;
using System.Net;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.Exceptions;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Extensions
{
    internal static class OpenApiOperationExtensions
    {
        /// <summary>
        /// Refers to the security scheme by the ConfigureSwaggerOptions.AuthenticationMethod id,
        /// the same name SetAuthenticationMode uses for its definition. The empty array means no
        /// scopes.
        /// </summary>
        internal static void AddDefaultAuthenticationRequirement(this OpenApiOperation operation)
        {
            operation.Security.Add(new OpenApiSecurityRequirement
            {
                {
                    new OpenApiSecurityScheme
                    {
                        Reference = new OpenApiReference
                        {
                            Type   = ReferenceType.SecurityScheme,
                            Id = ConfigureSwaggerOptions.AuthenticationMethod
                        }
                    },
                    Array.Empty<string>()
                }
            });
        }

        internal static void AddResponse(this OpenApiOperation operation,  HttpStatusCode statusCode, OpenApiSchema schema)
        {
            // Response keys are the numeric code as text, e.g. HttpStatusCode.NotFound gives
            // "404".
            var responseKey = ((int) statusCode).ToString();

            if(operation.Responses.TryGetValue(responseKey, out var response))
            {
                // An existing response for that code gets the schema appended to its JSON oneOf,
                // so a second 404 exception appears beside the first.
                response.Content["application/json"].Schema.OneOf.Add(schema);
            }
            else
            {
                // The description is the enum member name, e.g. "NotFound" for 404.
                operation.Responses.Add(responseKey, new OpenApiResponse
                {
                    Description = Enum.GetName(typeof(HttpStatusCode), statusCode),
                    Content     = new Dictionary<string, OpenApiMediaType>
                    {
                        {
                            "application/json", new OpenApiMediaType
                            {
                                Schema = new OpenApiSchema
                                {
                                    OneOf = new List<OpenApiSchema> { schema }
                                }
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Generic shortcut that lets the compiler restrict T to BaseDomainException.
        /// </summary>
        internal static void AddDomainExceptionResponse<T>(this OpenApiOperation operation, OperationFilterContext context)
            where T : BaseDomainException
        {
            operation.AddDomainExceptionResponse(typeof(T), context);
        }

        internal static void AddDomainExceptionResponse(this OpenApiOperation operation, Type exceptionType, OperationFilterContext context)
        {
            try
            {
                // Needs a public parameterless constructor to read Title, Detail and StatusCode
                // from a live instance; types that are not BaseDomainException are skipped.
                if (Activator.CreateInstance(exceptionType) is not BaseDomainException exceptionInstance)
                {
                    return;
                }

                // The try block swallows any exception thrown here or by the instantiation above,
                // so such a type is left out of the docs without an error.
                var exceptionSchema = context.EnsureDomainExceptionSchemaAndGetRef(exceptionInstance);
                operation.AddResponse(exceptionInstance.StatusCode, exceptionSchema);
            }
            catch
            {
            }
        }
    }
}
