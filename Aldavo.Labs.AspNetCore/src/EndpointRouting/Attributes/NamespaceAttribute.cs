/*
 * Marks a controller class with a namespace string that replaces its own namespace in the route.
 */
namespace Aldavo.Labs.AspNetCore.EndpointRouting.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class NamespaceAttribute : Attribute {
    public string Namespace { get; }

    public NamespaceAttribute(string @namespace) {
        Namespace = @namespace;
    }
}
