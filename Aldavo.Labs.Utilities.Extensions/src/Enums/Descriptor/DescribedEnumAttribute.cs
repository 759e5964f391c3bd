namespace Aldavo.Labs.Utilities.Enums.Descriptor;

/// <summary>
/// Marks an enum whose members are described by their Description or Display attributes.
/// </summary>
[AttributeUsage(AttributeTargets.Enum)]
public class DescribedEnumAttribute : Attribute
{
}
