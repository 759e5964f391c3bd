/*
 * Decides whether a documented endpoint needs authentication by looking at its endpoint metadata.
 */
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.ApiExplorer;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Extensions
{
    internal static class ApiDescriptionExtensions
    {
        internal static bool IsAuthenticationRequired(this ApiDescription apiDescription)
        {
            // The type must match exactly, so subclasses of AllowAnonymousAttribute are not
            // counted, and an endpoint without that attribute counts as requiring authentication.
            return apiDescription.ActionDescriptor.EndpointMetadata.FirstOrDefault(m => m.GetType() == typeof(AllowAnonymousAttribute)) == null;
        }
    }
}
