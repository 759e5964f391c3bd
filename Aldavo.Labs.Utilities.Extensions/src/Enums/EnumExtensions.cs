namespace Aldavo.Labs.Utilities.Extensions.Enums;

#region Usings

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Utilities.Enums.Descriptor;

#endregion

/// <summary>
/// <see cref="Enum"/> extensions
/// </summary>
public static class EnumExtensions
{
    #region Static methods

    /// <summary>
    /// Get enum value description from <see cref="DescriptionAttribute"/> attibute
    /// </summary>
    /// <param name="sourceEnum">Source enum to evaluate</param>
    /// <returns>An enum value description</returns>
    public static string Description(this Enum sourceEnum)
    {
        Type enumType = sourceEnum.GetType();

        // Get Enum value name and check the name is not empty
        string? name = Enum.GetName(enumType, sourceEnum);
        // GetName returns null for a value with no named member, such as a combined flags value or
        // an out-of-range cast. Such values yield an empty string.
        if (string.IsNullOrEmpty(name))
            return string.Empty;

        FieldInfo? info = enumType.GetField(name);
        if (info == null)
            return name;

        // Get DescriptionAttribute value or return name
        DescriptionAttribute[]? descriptionAttributes = (DescriptionAttribute[]?) info.GetCustomAttributes(typeof(DescriptionAttribute), false);
        // A Description wins over a Display name. An empty Description falls through to Display,
        // and then to the member name.
        if (descriptionAttributes != null && descriptionAttributes.Length > 0 && !string.IsNullOrEmpty(descriptionAttributes[0].Description))
            return descriptionAttributes[0].Description;

        // Get DisplayAttribute value or return name
        DisplayAttribute[]? displayAttributes = (DisplayAttribute[]?) info.GetCustomAttributes(typeof(DisplayAttribute), false);
        return displayAttributes != null && displayAttributes.Length > 0 && !string.IsNullOrEmpty(displayAttributes[0].Name)
            ? displayAttributes[0].Name
            : name;
    }

    /// <summary>
    /// From an Enum type build an iterator that provides all values and relative labels
    /// </summary>
    /// <param name="sourceType">Enum type</param>
    /// <returns>A list of Enum values</returns>
    /// <exception cref="InvalidOperationException">The provided type is not a valid enum type</exception>
    public static IEnumerable<EnumDescriptor> Describe(this Type sourceType)
    {
        // The check runs eagerly, while the values below are built lazily. Results are sorted by
        // label, then name, then value, so members sharing a label come out in a fixed order.
        if (!sourceType.IsEnum)
            throw new InvalidOperationException(
                $"This Method can be used on Enum type only. Received {sourceType.FullName} that is not a valid Enum"
            );

        // Match all descriptions
        IEnumerable<EnumDescriptor> values = (from Enum value in Enum.GetValues(sourceType)
            select new EnumDescriptor
            {
                Value = value.GetHashCode(),
                Name = value.ToString(),
                Label = Description(value)
            });

        // Order e provides the values
        return values
            .OrderBy(value => value.Label)
            .ThenBy(value => value.Name)
            .ThenBy(value => value.Value);
    }

    /// <summary>
    /// Convert a list of Enum (of the same type) to a coma separated list of int values
    /// </summary>
    /// <param name="enumValuesList">Enum values</param>
    /// <param name="separator">
    /// it allows to use any string separator value.<br />
    /// Default: ", "
    /// </param>
    /// <typeparam name="T">Enum type</typeparam>
    /// <returns>A formatted list of values</returns>
    public static string? ConcatAsEnumValuesList<T>(this IEnumerable<T> enumValuesList, string separator = ", ")
    {
        // The type check runs at call time, before the input is enumerated. Null items are
        // dropped, and empty input returns null rather than an empty string.
        Type enumType = typeof(T);

        // Check the provided enum type
        if (!enumType.IsEnum)
            throw new InvalidOperationException(
                $"This Method can be used on Enum type only. Received {enumType.FullName} that is not a valid Enum"
            );

        // Convert the input to an array
        T[] array = enumValuesList.Where(v => v is not null).ToArray();

        // Check how many elements nd eventually return null
        return array.Length == 0
            ? null
            : string.Join(
                separator,
                array.Select(v => (int) Enum.ToObject(enumType, v!))
            );
    }

    /// <summary>
    /// Parse a formatted list of values to a valid <see cref="IEnumerable{T}"/> object
    /// </summary>
    /// <param name="enumValuesList">View column value</param>
    /// <param name="separator">
    /// it allows to use any one-character separator value.<br />
    /// Default: ','
    /// </param>
    /// <typeparam name="T">Enum type</typeparam>
    /// <returns>
    /// A valid <see cref="IEnumerable{T}"/> object or an empty array list
    /// </returns>
    public static IEnumerable<T> ParseAsEnumValuesList<T>(this string? enumValuesList, char separator = ',')
    {
        // Check Enum type and exclude non-enum types
        Type enumType = typeof(T);
        // The type check comes before the empty check, so a non-enum T throws even for null or
        // empty input.
        if (!enumType.IsEnum)
            throw new InvalidOperationException(
                $"This Method can be used on Enum type only. Received {enumType.FullName} that is not a valid Enum"
            );
        if (string.IsNullOrEmpty(enumValuesList))
            return Array.Empty<T>();

        // Split the nominal value using the provided separator value
        List<T> result = new();

        // Blank tokens are removed and the others trimmed, so "A, ,B" gives two tokens.
        foreach (string value in enumValuesList!.Split(separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            // TryParse also accepts numeric strings, so IsDefined drops numbers with no named
            // member; for example "99" is skipped unless 99 is defined. Unknown names are skipped
            // silently, and duplicates are kept.
            if (Enum.TryParse(enumType, value, out object? status) && status is not null && Enum.IsDefined(enumType, status))
                result.Add((T) status);
        }

        // Return the result list
        return result;
    }

    #endregion
}
