using System.Reflection;
using System.Text.Json.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Contract;

/// <summary>
/// Small helper class that re-formats the naming and serialize rules for each property (including properties inherited
/// from a base class.
/// </summary>
internal class PropertyContractResolver : DefaultContractResolver
{
    #region > -- INTERNAL CONFIGURATION -- <

    /// <summary>
    /// Shared by every instance; the camel case strategy keeps no per-call state.
    /// </summary>
    private static readonly NamingStrategy PropertyNamingStrategy = new CamelCaseNamingStrategy();

    #endregion

    /// <summary>
    /// Looks up inherited attributes as well, keeping those that pass the match when one is given; a
    /// missing provider counts as having none.
    /// </summary>
    private static bool HasAttribute<T>(IAttributeProvider? provider, Func<T, bool>? match = null)
        => provider?.GetAttributes(typeof(T), true).OfType<T>().Any(match ?? (static _ => true)) == true;



    /// <summary>
    /// Both the Newtonsoft and the System.Text.Json ignore markers are honoured; the latter only when
    /// its Condition is Always (its default), since the other conditions depend on the value.
    /// </summary>
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        // Override the naming conventions for all properties in our JSON.
        var property = base.CreateProperty(member, memberSerialization);

        // Check if we should ignore the property or not
        if (HasAttribute<JsonIgnoreAttribute>(property.AttributeProvider) ||
            HasAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>(property.AttributeProvider,
                static ignore => ignore.Condition == JsonIgnoreCondition.Always))
            property.ShouldSerialize = static _ => false;
        else
            property.PropertyName = PropertyNamingStrategy.GetPropertyName(property.PropertyName, false);

        return property;
    }
}
