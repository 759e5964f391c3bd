using Aldavo.Labs.AspNetCore.Hub;

namespace Example.Hubs;

/// <summary>
/// The real-time notifications hub, mapped at /hubs/notifications.
/// </summary>
public class NotificationsHub : LabsHub
{
    public NotificationsHub(Serilog.ILogger logger) : base(logger)
    {
    }

    /// <summary>
    /// Adds the calling connection to a group, so that it receives the group's messages.
    /// </summary>
    public Task JoinGroup(string group) => Groups.AddToGroupAsync(Context.ConnectionId, group);
}
