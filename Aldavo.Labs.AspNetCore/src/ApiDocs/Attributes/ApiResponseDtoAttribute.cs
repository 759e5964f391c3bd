/*
 * Has no members, so it can only mark a class by being present.
 */
using System;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApiResponseDtoAttribute : Attribute
    {
    }
}
