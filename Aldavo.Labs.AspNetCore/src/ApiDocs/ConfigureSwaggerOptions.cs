using System.Reflection;
using System.Xml.XPath;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.ApiDocs.Configuration;
using Aldavo.Labs.AspNetCore.ApiDocs.Extensions;
using Aldavo.Labs.AspNetCore.ApiDocs.Filters;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs;

/// <summary>
///   This class configures the Swagger generation options.
/// </summary>
/// <remarks>
///   This allows API versioning to define a Swagger document per API Version after the
///   <see cref="IApiVersionDescriptionProvider"/> service has been resolved from the service container.
/// </remarks>
internal class ConfigureSwaggerOptions : IConfigureOptions<SwaggerGenOptions>
{
    /// <summary>
    /// This key ties the security definition to the requirement that is added for each
    /// authenticated operation.
    /// </summary>
    internal const string AuthenticationMethod = "BrinebexBearer";

    /// <summary>
    /// Supplies one description per API version, and one Swagger document is built from each.
    /// </summary>
    private readonly IApiVersionDescriptionProvider _versionDescriptionProvider;
    private readonly ApiDocsSettings               _apiDocsSettings;

    /// <summary>
    ///   Initializes a new instance of the <see cref="ConfigureSwaggerOptions"/> class.
    /// </summary>
    /// <param name="versionDescriptionProvider">
    ///   The provider used to generate Swagger documents.
    /// </param>
    public ConfigureSwaggerOptions(IApiVersionDescriptionProvider versionDescriptionProvider, ApiDocsSettings apiDocsSettings)
    {
        // Both values come from dependency injection; the settings are the singleton registered by
        // AddApiDocs.
        _versionDescriptionProvider = versionDescriptionProvider;
        _apiDocsSettings           = apiDocsSettings;
    }

    /// <inheritdoc />
    public void Configure(SwaggerGenOptions options)
    {
        // Automatically inject the XML comments
        options.IncludeAllXmlDocumentationFiles();

        // Manually inject only the XML File that has been produced by the current entry point
        var xmlFileName = Assembly.GetEntryAssembly()?.GetName().Name + ".xml";
        // The file name comes from the entry assembly, so the XML documentation file must sit next
        // to the running application.
        var xmlPath      = Path.Combine(AppContext.BaseDirectory, xmlFileName);


        // Apply the default Options
        options.DescribeAllParametersInCamelCase();
        // Non-nullable reference types are reported as required in the schema.
        options.SupportNonNullableReferenceTypes();     // > Mark non nullable type as Required
        options.EnableAnnotations();                    // > Enable the Annotation Extensions
        options.UseAllOfForInheritance();               // > Define inherited class properties
        options.UseAllOfToExtendReferenceSchemas();     // > Define inherited class properties in sub-references

        // Add the desired Authentication Method
        options.SetAuthenticationMode(_apiDocsSettings.AuthenticationMode);

        // Apply all the filter to the Options
        options.OperationFilter<DefaultValuesOperationFilter>();
        // XPathDocument reads the file right away, so a missing XML documentation file fails here,
        // while the options are being configured.
        options.OperationFilter<ResponseOperationFilter>(new XPathDocument(xmlPath));
        options.ParameterFilter<DefaultValuesParameterFilter>();
        options.SchemaFilter<DefaultValuesSchemaFilter>();

        // Schema filters run in the order they are registered.
        options.SchemaFilter<EnumSchemaDescriptorFilter>();
        options.SchemaFilter<DescribeApiDtoSchemaFilter>();

        // Create a Swagger Document for each API Version
        foreach (var description in _versionDescriptionProvider.ApiVersionDescriptions)
            options.SwaggerDoc(description.GroupName, CreateInfoForApiVersion(description));

        // Automatically apply Action Filter based on the action configured Attributes
        options.DocumentFilter<Filters.DocumentFilter>();
        options.DocumentFilterDescriptors.AddRange(_apiDocsSettings.AdditionalDocumentFilter);
    }

    /// <summary>
    /// Builds the document header for one API version, using the version number from its
    /// description.
    /// </summary>
    private OpenApiInfo CreateInfoForApiVersion(ApiVersionDescription description)
    {
        var info = new OpenApiInfo
        {
            Title = _apiDocsSettings.Title,
            Description = _apiDocsSettings.Description,
            Version = description.ApiVersion.ToString(),
            Contact = new OpenApiContact { Name = "Aldavo S.r.l.", Email = "info@aldavo.example" },
        };
        
        // The "x-logo" vendor extension is read by ReDoc to show the logo in the page header.
        info.Extensions.Add("x-logo", new OpenApiObject
        {
            ["url"] = new OpenApiString("https://cdn.aldavo.example/images/aldavo/logo/full_256.png"),
            ["alt"] = new OpenApiString("Aldavo Logo"),
        });
        
        // Deprecated versions keep their own document, and a suffix is added to the description to
        // mark them.
        if(description.IsDeprecated)
            info.Description += " - This API Version has been Deprecated";
        
        return info;
    }
}
