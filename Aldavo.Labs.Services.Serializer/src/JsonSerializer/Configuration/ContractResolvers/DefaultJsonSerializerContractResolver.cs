/*
 * Shapes how the Newtonsoft serializer maps members to JSON properties. Members marked with either
 * the System.Text.Json or the Newtonsoft ignore attribute are never written, and every other
 * property name is camel-cased.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Aldavo.Labs.Services.Serializer.JsonSerializer.Extensions;

namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration.ContractResolvers;

public class DefaultJsonSerializerContractResolver : DefaultContractResolver
{
    #region Private and protected fields
    protected readonly NamingStrategy PropertyNamingStrategy = new CamelCaseNamingStrategy();
    #endregion
    
    #region Protected override methods
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        JsonProperty property = base.CreateProperty(member, memberSerialization);

        if (property.AttributeProvider.HasAttribute(typeof(System.Text.Json.Serialization.JsonIgnoreAttribute)) ||
            property.AttributeProvider.HasAttribute(typeof(JsonIgnoreAttribute)))
        {
            // ShouldSerialize governs writing only, so reading of the member is left to the base
            // resolver.
            property.ShouldSerialize = _ => false;
        }
        else
        {
            // Passing false camel-cases even names set by an attribute, so "UserId" and an
            // explicit "Id" become "userId" and "id".
            property.PropertyName = PropertyNamingStrategy.GetPropertyName(property.PropertyName!, false);
        }
        
        return property;
    }
    #endregion
}
