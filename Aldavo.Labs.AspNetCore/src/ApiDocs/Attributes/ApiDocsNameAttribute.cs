/*
 * Gives an action a docs name. ActionDescriptorExtensions reads it, and it stays null when the
 * attribute is absent.
 */
using System;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ApiDocsNameAttribute : Attribute
    {
        public readonly string Name;

        public ApiDocsNameAttribute(string name)
        {
            Name = name;
        }
    }
}
