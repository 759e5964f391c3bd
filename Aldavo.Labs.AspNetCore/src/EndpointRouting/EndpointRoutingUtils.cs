/*
 * Turns a dotted namespace into a slash-separated kebab-case route path.
 */
using Aldavo.Labs.Utilities.Extensions.Strings;

namespace Aldavo.Labs.AspNetCore.EndpointRouting;

public static class EndpointRoutingUtils {
    public static string NamespaceToEndpointRoutePath(string @namespace) {
        // Parts that start or end with '_' are skipped. For example, "Api._Internal.Users" keeps
        // only "Api" and "Users", and each is then kebab-cased.
        var path = @namespace
            .Split('.', StringSplitOptions.RemoveEmptyEntries)
            .Where(part => !part.StartsWith("_") && !part.EndsWith("_"))
            .Select(part => part.ToKebabCase());

        return string.Join("/", path);
    }
}
