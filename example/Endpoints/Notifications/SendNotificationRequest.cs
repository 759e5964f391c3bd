using System.ComponentModel.DataAnnotations;

namespace Example.Endpoints.Notifications;

/// <summary>
/// A text message and who receives it: the users listed, else the group, else every connection;
/// the connections listed in ExceptConnections are left out of a group or of everyone.
/// </summary>
public class SendNotificationRequest
{
    /// <summary>
    /// The clients' handler that receives the message.
    /// </summary>
    [Required]
    public string Method { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
    public string? Group { get; set; }
    public string[] UserIds { get; set; } = Array.Empty<string>();
    public string[] ExceptConnections { get; set; } = Array.Empty<string>();
}
