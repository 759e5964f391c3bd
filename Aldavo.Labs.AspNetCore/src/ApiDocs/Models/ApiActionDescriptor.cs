namespace Aldavo.Labs.AspNetCore.ApiDocs.Models;

/// <summary>
/// Holds the name, section and main tag used to label an API action in the docs.
/// </summary>
internal class ApiActionDescriptor
{
    /// <summary>
    /// Section and MainTag default to empty rather than null, so callers need no null checks. Name
    /// stays null when the action has no name, and callers fall back with ??.
    /// </summary>
    public string? Name { get; set; }
    public string Section { get; set; } = string.Empty;
    public string MainTag { get; set; } = string.Empty;
}
