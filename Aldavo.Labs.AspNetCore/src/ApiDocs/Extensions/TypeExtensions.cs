using System;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Extensions
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// Strips the assembly name prefix, e.g. namespace "Lib.Models.Users" in assembly "Lib"
        /// gives "Models.Users"; a namespace equal to the assembly name stays unchanged, and the
        /// assembly name is stripped only at the start.
        /// </summary>
        public static string GetRelativeNamespacePath(this Type type)
        {
            var typeNamespace = type.Namespace ?? string.Empty;
            var assemblyPrefix = $"{type.Assembly.GetName().Name}.";
            return typeNamespace.StartsWith(assemblyPrefix, StringComparison.Ordinal) ? typeNamespace[assemblyPrefix.Length..] : typeNamespace;
        }
    }
}
