/*
 * Names the main tag of an action. DocumentFilter lists it under its section, and it defaults to
 * "No Tag".
 */
using System;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ApiDocsTagAttribute : Attribute
    {
        public readonly string Name;

        public ApiDocsTagAttribute(string name)
        {
            Name = name;
        }
    }
}
