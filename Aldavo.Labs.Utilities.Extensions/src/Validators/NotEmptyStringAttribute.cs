/*
 * A validation attribute that fails on anything but a string holding at least one non-white-space
 * character.
 */
using System.ComponentModel.DataAnnotations;

namespace Aldavo.Labs.Utilities.Validators;

/// <summary>
/// Rejects a null, empty or white-space string.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public class NotEmptyStringAttribute : ValidationAttribute
{
    public NotEmptyStringAttribute() : base("The {0} field must not be empty.")
    {
    }

    /// <summary>
    /// A non-string value, such as a number, fails as well as null.
    /// </summary>
    public override bool IsValid(object? value) => value is string text && !string.IsNullOrWhiteSpace(text);
}
