namespace Aldavo.Labs.AspNetCore.ConfigurationBuilder.Attributes;

/// <summary>
///     Attach an Attribute to a class in order to indicate the configuration
///     builder that this object must be loaded from the configuration.
///     <para>
///     Multiple usages :
///     <code>
///         [FromConfiguration]
///         public class Object { ... }
///     </code>
///         <para>
///             To mark an optional configuration attribute, the <see cref="Optional"/> property must be set to
///             true :
///         </para>
///         <code>
///         [FromConfiguration(Optional = true)]
///         public class Object { ... }
///         </code>
///         <para>Or :</para>
///         <code>
///         [FromConfiguration(Optional = true)]
///         public class Object { ... }
///     </code>
///     It will then inject the configuration for the given object from the configuration present inside the
///     key named after the class :
///     <code>
///         {
///             "Object" : {
///                 "Property" : ""
///             }
///         }
///     </code>
///     <para>
///         The inject configuration can be modified by the <code>Root = "ObjectRootKey"</code> parameter :
///         <code>
///         [FromConfiguration(Root = "RootObject")]
///         public class Object { ... }
///         </code>
///         It will inject the configuration from :
///         
///             <code>
///                 {
///                     "RootObject" : {
///                         "Property" : ""
///                     }
///                 }
///             </code>
///     </para>
///     </para>
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class FromConfigurationAttribute : Attribute
{
    /// <summary>
    ///     Mark the configuration as an optional configuration. A missing optional
    ///     configuration does not log a warning
    /// </summary>
    public bool Optional { get; set; }

    /// <summary>
    ///     Configuration root key to get the initial configuration for
    ///     fields inside the configuration
    /// </summary>
    public string? Root { get; set; }

    /// <summary>
    ///     Default Constructor
    /// </summary>
    public FromConfigurationAttribute()
    {
    }
    
    /// <summary>
    ///     Initialize the Configuration loading using a non-standard configuration bloc key
    /// </summary>
    /// <param name="root">
    ///     The Configuration Bloc that must be used instead of the
    ///     property key 
    /// </param>
    public FromConfigurationAttribute(string root)
    {
        // Initialize the root property configuration
        Root = root;
    }
}
