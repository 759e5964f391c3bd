/*
 * Extends SwaggerGenOptions with two setup steps. One loads XML documentation files from the
 * application folder, and the other registers the security definition for the chosen
 * authentication mode.
 */
using System;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.ApiDocs.Configuration;
using Swashbuckle.AspNetCore.SwaggerGen;
using HeaderNames = Microsoft.Net.Http.Headers.HeaderNames;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Extensions
{
    internal static class SwaggerGenOptionsExtensions
    {
        internal static void IncludeAllXmlDocumentationFiles(this SwaggerGenOptions options)
        {
            // Takes every .xml file in the base directory itself, not in subfolders.
            foreach (var xmlDoc in Directory.GetFiles(AppContext.BaseDirectory, "*.xml", SearchOption.TopDirectoryOnly))
            {
                // GetFiles already returns full paths, and Path.Combine keeps a rooted second path
                // as it is, so this passes the same full path.
                options.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, xmlDoc));
            }
        }
        
        internal static void SetAuthenticationMode(this SwaggerGenOptions options, ApiDocsAuthenticationMode modeFromSettings)
        {
            // None adds nothing, and an undefined value such as (ApiDocsAuthenticationMode)5
            // throws.
            switch (modeFromSettings)
            {
                case ApiDocsAuthenticationMode.None:
                    break;
                case ApiDocsAuthenticationMode.BrinebexIdentity:
                    // The definition name must match the Id used by
                    // AddDefaultAuthenticationRequirement so that operations can refer to it. As
                    // an apiKey scheme, the token is sent as entered in the Authorization header.
                    options.AddSecurityDefinition(
                        name: ConfigureSwaggerOptions.AuthenticationMethod,
                        new OpenApiSecurityScheme
                        {
                            In          = ParameterLocation.Header,
                            Description = "Authentication Token received from Brinebex.Connect",
                            Name        = HeaderNames.Authorization,
                            Type        = SecuritySchemeType.ApiKey
                        }
                    );
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(modeFromSettings), modeFromSettings, null);
            }
        }
    }
}
