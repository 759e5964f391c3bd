using System.Diagnostics.CodeAnalysis;

namespace Aldavo.Labs.Utilities.Guard;

/// <summary>
/// Argument checks, written as <c>Guard.Against.Null(value)</c>.
/// </summary>
public class Guard
{
    public static Guard Against { get; } = new();

    private Guard()
    {
    }

    /// <summary>
    /// Returns the input, or throws an <see cref="ArgumentNullException"/> when it is null.
    /// </summary>
    public T Null<T>([NotNull] T? input, string? parameterName = null, string? message = null)
    {
        if (input is null)
            throw message is null ? new ArgumentNullException(parameterName) : new ArgumentNullException(parameterName, message);

        return input;
    }
}
