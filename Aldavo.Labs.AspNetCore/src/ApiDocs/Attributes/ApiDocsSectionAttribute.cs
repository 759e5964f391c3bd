/*
 * Names the docs section of an action. DocumentFilter groups tags by this value, which defaults to
 * "No Section".
 */
using System;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ApiDocsSectionAttribute : Attribute
    {
        public readonly string Name;

        public ApiDocsSectionAttribute(string name)
        {
            Name = name;
        }
    }
}
