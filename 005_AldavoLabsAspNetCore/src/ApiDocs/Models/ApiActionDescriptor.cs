namespace Aldavo.Labs.AspNetCore.ApiDocs.Models;

/// <summary>
/// Holds the name, section and main tag used to label an API action in the docs.
/// </summary>
internal class ApiActionDescriptor
{
    /// <summary>
    /// Defaults to empty rather than null, so callers need no null checks.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    public string Section { get; set; } = string.Empty;
    public string MainTag { get; set; } = string.Empty;
}
