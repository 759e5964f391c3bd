/*
 * Adds three route conventions to the MVC options: a transformer that kebab-cases route token
 * values, a [namespace] token computed for each controller, and a [routePrefix] token. Together
 * they fill the route template declared on EndpointBase.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.Extensions.DependencyInjection;
using Aldavo.Labs.AspNetCore.EndpointRouting.Conventions;
using Aldavo.Labs.AspNetCore.EndpointRouting.ParameterTransformer;
using Aldavo.Labs.AspNetCore.EndpointRouting.Attributes;
using Aldavo.Labs.Utilities.Extensions.Strings;

namespace Aldavo.Labs.AspNetCore.EndpointRouting.Extensions;

internal static class MvcOptionsExtensions {
    public static void ConfigureRoutingOptions(
        this MvcOptions options,
        string rootNamespace,
        string routePrefix) {
        // Runs token values such as [controller] and [action] through
        // KebabCaseParameterTransformer when attribute routes are built.
        options.Conventions.Add(
            new RouteTokenTransformerConvention(
                new KebabCaseParameterTransformer()
            )
        );

        options.Conventions.Add(
            new CustomRouteToken(
                "namespace",
                controller => {
                    var namespaceOverride =
                        controller.ControllerType.GetCustomAttribute<NamespaceAttribute>();

                    // An attribute value is kebab-cased as a whole. It skips the dot splitting and
                    // underscore filtering that derived namespaces get below.
                    if (namespaceOverride?.Namespace != null) {
                        return namespaceOverride.Namespace.ToKebabCase();
                    }

                    // A controller in the global namespace gets an empty namespace segment.
                    if (controller.ControllerType.Namespace == null) {
                        return string.Empty;
                    }

                    // Only a leading rootNamespace is removed. A leftover leading '.' is dropped by
                    // RemoveEmptyEntries.
                    return EndpointRoutingUtils.NamespaceToEndpointRoutePath(
                        controller.ControllerType.Namespace.StartsWith(rootNamespace, StringComparison.Ordinal)
                            ? controller.ControllerType.Namespace[rootNamespace.Length..]
                            : controller.ControllerType.Namespace);
                }
            )
        );
        // A non-empty prefix gets a trailing slash, so the template "[routePrefix]v{version}"
        // reads "api/v1" for prefix "api". A null or empty prefix leaves just "v1".
        options.Conventions.Add(
            new CustomRouteToken(
                "routePrefix",
                _ => string.IsNullOrEmpty(routePrefix) ? string.Empty : routePrefix + "/"
            )
        );
    }
}
