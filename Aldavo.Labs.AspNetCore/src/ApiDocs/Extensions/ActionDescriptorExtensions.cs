/*
 * Reads the docs attributes from an action method into an ApiActionDescriptor. DocumentFilter uses
 * the result for grouping. For example, a method with only [ApiDocsTag("Users")] gives Section "No
 * Section", MainTag "Users" and a null Name.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;
using Aldavo.Labs.AspNetCore.ApiDocs.Models;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Extensions
{
    internal static class ActionDescriptorExtensions
    {
        internal static ApiActionDescriptor GetApiAttributes(this ActionDescriptor actionDescriptor)
        {
            // Actions that are not controller methods have no MethodInfo to read, so they get a
            // descriptor with no attribute values filled in.
            if (actionDescriptor is not ControllerActionDescriptor descriptor)
            {
                return new ApiActionDescriptor();
            }

            return new ApiActionDescriptor
            {
                Name = descriptor.MethodInfo.GetCustomAttribute<ApiDocsNameAttribute>()?.Name,
                Section = descriptor.MethodInfo.GetCustomAttribute<ApiDocsSectionAttribute>()?.Name ?? "No Section",
                MainTag = descriptor.MethodInfo.GetCustomAttribute<ApiDocsTagAttribute>()?.Name ?? "No Tag"
            };
        }
    }
}
