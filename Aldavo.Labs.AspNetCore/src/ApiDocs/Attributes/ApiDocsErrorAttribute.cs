/*
 * Marks an action with an exception type to document. ResponseOperationFilter adds one error
 * response per attribute, and AllowMultiple allows several per method.
 */
using System;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Attributes
{
    [AttributeUsage(validOn: AttributeTargets.Method, AllowMultiple = true)]
    public class ApiDocsErrorAttribute : Attribute
    {
        public readonly Type ExceptionType;

        public ApiDocsErrorAttribute(Type exceptionType)
        {
            ExceptionType = exceptionType;
        }
    }
}
