/*
 * Reports whether an attribute provider carries an attribute of a given type. A null provider
 * gives false, and inherited attributes count only when asked.
 */
using System.Linq;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Extensions;

internal static class AttributeProviderExtensions
{
    #region Internal static methods
    internal static bool HasAttribute(this Newtonsoft.Json.Serialization.IAttributeProvider attributeProvider, System.Type attributeType, bool inherit = false) =>
        attributeProvider?.GetAttributes(attributeType, inherit).Any() == true;
    #endregion
}
