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
            => (type.Namespace ?? string.Empty).StartsWith($"{type.Assembly.GetName().Name}.", StringComparison.Ordinal)
                ? type.Namespace![($"{type.Assembly.GetName().Name}.").Length..]
                : type.Namespace ?? string.Empty;
    }
}
