using Aldavo.Labs.AspNetCore.Hub;
using Microsoft.AspNetCore.SignalR;

namespace Example.Hubs;

/// <summary>
/// Sends messages to the clients of the <see cref="NotificationsHub"/>.
/// </summary>
public class NotificationsSender : LabsMessageSender<NotificationsHub>
{
    public NotificationsSender(IHubContext<NotificationsHub> hub) : base(hub)
    {
    }
}
