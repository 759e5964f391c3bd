/*
 * An endpoint that wraps the request's method and text in a TextMessage and hands it to the
 * injected sender. The request decides who receives it. Program.cs binds that sender to
 * NotificationsSender, which sends to the clients of NotificationsHub. The endpoint answers 204 No
 * Content once the chosen send call has completed.
 */
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;
using Aldavo.Labs.AspNetCore.EndpointRouting;
using Aldavo.Labs.AspNetCore.Hub.Interfaces;
using Example.Hubs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Example.Endpoints.Notifications;

public class SendNotification : AsyncEndpoint.WithRequest<SendNotificationRequest>.WithActionResult
{
    /// <summary>
    /// Program.cs registers NotificationsSender as a singleton for this interface.
    /// </summary>
    private readonly ILabsMessageSender _sender;

    public SendNotification(ILabsMessageSender sender) => _sender = sender;

    /// <summary>
    /// Sends a text message to the clients of the notifications hub.
    /// </summary>
    /// <returns>Nothing once the message is sent</returns>
    [HttpPost]
    [AllowAnonymous]
    [ApiDocsName("Send a notification")]
    [ApiDocsSection("Notifications")]
    [ApiDocsTag("Messages")]
    public override async Task<ActionResult> HandleAsync(SendNotificationRequest request, CancellationToken cancellationToken = default)
    {
        TextMessage message = new(request.Method, request.Text);

        // The first matching branch wins: listed users come before the group, and the group before
        // a broadcast. For example, UserIds ["a"] with Group "g" and one except-connection sends
        // only to user a. The group and ExceptConnections are ignored.
        if (request.UserIds.Length == 1)
            await _sender.SendToUserAsync(request.UserIds[0], message, cancellationToken);
        else if (request.UserIds.Length > 1)
            await _sender.SendToUsersAsync(request.UserIds, message, cancellationToken);
        else if (request.Group is not null && request.ExceptConnections.Length > 0)
            await _sender.SendToGroupExcept(request.Group, request.ExceptConnections, message, cancellationToken);
        else if (request.Group is not null)
            await _sender.SendToGroupAsync(request.Group, message, cancellationToken);
        else if (request.ExceptConnections.Length > 0)
            await _sender.BroadcastExceptAsync(request.ExceptConnections, message, cancellationToken);
        else
            await _sender.BroadcastAsync(message, cancellationToken);

        return NoContent();
    }
}
