/*
 * Fills in responses for each API operation. It takes the success description from the method's
 * XML <returns> text, adds an UnauthorizedException response to endpoints that need
 * authentication, and adds one response per exception type. Exception types come from XML
 * <exception> entries and from [ApiDocsError] attributes. Found types are cached by their cref
 * name, and the cache is shared across all operations the filter handles.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Xml.XPath;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;
using Aldavo.Labs.AspNetCore.ApiDocs.Extensions;
using Aldavo.Labs.AspNetCore.Exceptions;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Filters
{
    internal class ResponseOperationFilter : IOperationFilter
    {
        private readonly XPathNavigator _xmlNavigator;
        /// <summary>
        /// Maps a cref type name to the loaded type, or to null when no loaded type matched. Null
        /// is cached too, so a missing name is not searched again.
        /// </summary>
        private readonly ConcurrentDictionary<string, Type?> _typeCache = new();

        public ResponseOperationFilter(XPathDocument xmlDoc)
        {
            _xmlNavigator = xmlDoc.CreateNavigator();
        }

        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            if (context.MethodInfo == null)
            {
                return;
            }

            // XML doc member ids use the generic type definition, so a method reached through a
            // constructed generic type such as Base<int> is switched to the method on Base<T>.
            var methodInfo = context.MethodInfo.DeclaringType?.IsConstructedGenericType ?? false
                ? context.MethodInfo.GetUnderlyingGenericTypeMethod()
                : context.MethodInfo;

            if (methodInfo?.DeclaringType == null)
            {
                return;
            }
            
            ApplyDescriptionToSuccessResponse(operation, methodInfo);
            ApplyDefaultUnauthorizedResponse(operation, context);
            ApplyExceptionResponse(operation, context, methodInfo);
        }

        private void ApplyDescriptionToSuccessResponse(OpenApiOperation operation, MethodInfo methodInfo)
        {
            // Matches the standard member id, e.g. M:Ns.UsersController.Get(System.Int32), and
            // reads its <returns> element.
            var returnsNode = _xmlNavigator.SelectSingleNode(
                $"/doc/members/member[@name='{XmlCommentsNodeNameHelper.GetMemberNameForMethod(methodInfo)}']/returns");
            
            if (returnsNode == null || string.IsNullOrEmpty(returnsNode.InnerXml))
            {
                return;
            }

            // The first 200 or 201 response in dictionary order is used; without one, nothing
            // changes.
            var successResponse = operation.Responses.FirstOrDefault(r => r.Key == 200.ToString() || r.Key == 201.ToString()).Value;

            if (successResponse != null)
            {
                // Humanize turns the raw inner XML into display text.
                successResponse.Description = XmlCommentsTextHelper.Humanize(returnsNode.InnerXml);
            }
        }

        private static void ApplyDefaultUnauthorizedResponse(OpenApiOperation operation, OperationFilterContext context)
        {
            // Endpoints carrying AllowAnonymousAttribute get no Unauthorized response.
            if (!context.ApiDescription.IsAuthenticationRequired())
            {
                return;
            }
            
            // The status code and schema come from an UnauthorizedException instance, not from a
            // fixed code.
            operation.AddDomainExceptionResponse<UnauthorizedException>(context);
        }

        private void ApplyExceptionResponse(OpenApiOperation operation, OperationFilterContext context, MethodInfo methodInfo)
        {
            // Loads the exceptions assembly by name so its types are in the AppDomain before the
            // scan below; a load failure throws here.
            Assembly.Load("Aldavo.Labs.AspNetCore.Exceptions");
            
            var exceptionNodes = _xmlNavigator.Select(
                $"/doc/members/member[@name='{XmlCommentsNodeNameHelper.GetMemberNameForMethod(methodInfo)}']/exception");

            while (exceptionNodes.MoveNext())
            {
                if(exceptionNodes.Current == null)
                {
                    continue;
                }

                // A cref like "T:Ns.NotFoundException" becomes "Ns.NotFoundException", which is
                // compared with each type's FullName.
                var exceptionTypeName = exceptionNodes.Current.GetAttribute("cref", "").Replace("T:", "");

                // The first search for a name scans every type of every loaded assembly, and later
                // operations read from the cache.
                var exceptionType = _typeCache.GetOrAdd(exceptionTypeName, _ => AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(c => c.DefinedTypes)
                    .FirstOrDefault(t => t.FullName == exceptionTypeName));

                if (exceptionType != null)
                {
                    // Types that cannot be created or are not domain exceptions are skipped inside
                    // AddDomainExceptionResponse.
                    operation.AddDomainExceptionResponse(exceptionType, context);
                }
            }

            // [ApiDocsError] attributes document their exceptions the same way.
            foreach (var error in methodInfo.GetCustomAttributes<ApiDocsErrorAttribute>())
            {
                operation.AddDomainExceptionResponse(error.ExceptionType, context);
            }
        }
    }
}
