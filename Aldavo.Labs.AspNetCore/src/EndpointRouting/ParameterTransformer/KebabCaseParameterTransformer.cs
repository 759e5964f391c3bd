/*
 * Outbound route parameter transformer that kebab-cases the string form of a value. It returns
 * null when the value or its ToString result is null.
 */
using Aldavo.Labs.Utilities.Extensions.Strings;

namespace Aldavo.Labs.AspNetCore.EndpointRouting.ParameterTransformer;

using Microsoft.AspNetCore.Routing;

internal class KebabCaseParameterTransformer : IOutboundParameterTransformer {
    public string? TransformOutbound(object? value) {
        if (value == null) {
            return null;
        }

        var str = value.ToString();
        if (str == null) {
            return null;
        }
        
        return str
            .ToKebabCase();
    }
}
