/*
 * Rewrites the schemas of enums, nullable enums and enum collections so that they show member
 * names, and marks them with x- extensions. Apply first unwraps Nullable<T>, then finds the
 * element type of an IEnumerable<T>, and stops unless that type is an enum. Integer values are
 * turned into names. A single value becomes a string schema, or an array of names for a [Flags]
 * enum. The extensions are added for every enum case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Aldavo.Labs.AspNetCore.ApiDocs.Extensions;
using Aldavo.Labs.Utilities.Enums.Descriptor;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Aldavo.Labs.AspNetCore.ApiDocs.Filters
{
    internal class EnumSchemaDescriptorFilter : ISchemaFilter
    {
        public void Apply(OpenApiSchema schema, SchemaFilterContext context)
        {
            // Example: MyEnum? becomes MyEnum, giving (false, MyEnum), and List<MyEnum> gives
            // (true, MyEnum).
            var (isEnumerable, realType) = GetIfEnumerableGenericType(GetNonNullableUnderlyingType(context.Type));

            if (!realType.IsEnum)
            {
                return;
            }

            // Must be an enumeration
            var modelEnumValues = (schema.Enum ?? Array.Empty<IOpenApiAny>())
                .Where(e => e is OpenApiInteger or OpenApiString)
                .Select(e => e is not OpenApiInteger integer ? e : (IOpenApiAny) new OpenApiString(Enum.GetName(realType, integer.Value)))
                .ToList();
            // The list above keeps only integer and string entries and replaces each integer by
            // its member name, e.g. 2 in enum Color { Red = 1, Green = 2 } becomes "Green".
            var isFlags = realType.GetCustomAttribute<FlagsAttribute>() != null;

            // Flags enums become an array of names, because one value can combine several members.
            // A collection keeps its array schema, whose items refer to the enum's own schema.
            if (!isEnumerable)
            {
                // Clears the integer format, such as int32, because the values are now names.
                schema.Format      = null!;
                schema.Type         = isFlags ? "array" : "string";

                if (isFlags)
                {
                    // The outer enum list is emptied and the names move to the items, so the
                    // schema means an array of these strings.
                    schema.Enum         = Array.Empty<IOpenApiAny>();
                    schema.Items        = new OpenApiSchema
                    {
                        Type = "string",
                        Enum = modelEnumValues
                    };
                }
                else
                {
                    schema.Enum         = modelEnumValues;
                }
            }

            #region Extensions
            var isDescribedEnum = realType.GetCustomAttribute<DescribedEnumAttribute>() != null;
            
            // Extensions.Add throws on a key already present, so each schema must pass through
            // this filter once.
            schema.Extensions.Add("x-api-enum", new OpenApiBoolean(true));
            schema.Extensions.Add("x-enum-described", new OpenApiBoolean(isDescribedEnum));
            // True for collections as well as [Flags] enums, since both can hold several members.
            schema.Extensions.Add("x-enum-as-flags", new OpenApiBoolean(isEnumerable || isFlags));
            schema.Extensions.Add("x-element-name", new OpenApiString(realType.Name));
            // The namespace is given without the assembly-name prefix, e.g. "Lib.Models" in
            // assembly Lib gives "Models".
            schema.Extensions.Add("x-element-namespace", new OpenApiString(realType.GetRelativeNamespacePath()));
            #endregion
        }
        
        /// <summary>
        /// Only Nullable&lt;T&gt; is unwrapped, and any other type is returned unchanged.
        /// </summary>
        public static Type GetNonNullableUnderlyingType(Type objectType)
        {
            if (!objectType.IsGenericType || objectType.GetGenericTypeDefinition() != typeof(Nullable<>))
            {
                return objectType;
            }

            return Nullable.GetUnderlyingType(objectType) ?? objectType;
        }

        /// <summary>
        /// Returns whether the type is a sequence and its element type, or (false, objectType) when
        /// it is not.
        /// </summary>
        public static (bool, Type) GetIfEnumerableGenericType(Type objectType)
        {
            // A type's GetInterfaces does not include the type itself, so IEnumerable<T> must be
            // checked directly.
            if (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return (true, objectType.GetGenericArguments().First());
            }

            // If several IEnumerable<> interfaces exist, whichever GetInterfaces lists first is
            // used, and that order is not specified.
            var enumerableType = objectType.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));

            var isEnumerable = enumerableType != null;
            var realType = enumerableType?.GetGenericArguments().FirstOrDefault() ?? objectType;

            return (isEnumerable, realType);
        }
    }
}
