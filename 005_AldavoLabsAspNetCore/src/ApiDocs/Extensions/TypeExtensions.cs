using System;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Extensions
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// Strips the assembly name prefix, e.g. namespace "Lib.Models.Users" in assembly "Lib"
        /// gives "Models.Users"; a namespace equal to the assembly name stays unchanged.
        /// </summary>
        public static string GetRelativeNamespacePath(this Type type)
            => (type.Namespace ?? string.Empty).Replace($"{type.Assembly.GetName().Name}.", "");
    }
}
