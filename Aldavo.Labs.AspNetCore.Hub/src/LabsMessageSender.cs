using Microsoft.AspNetCore.SignalR;
using Aldavo.Labs.AspNetCore.Hub.Interfaces;

namespace Aldavo.Labs.AspNetCore.Hub
{
    /// <summary>
    /// Base sender bound to one hub type; derive per hub so the hub context resolves connections,
    /// groups and users for that hub.
    /// </summary>
    public abstract class LabsMessageSender<THub> : ILabsMessageSender where THub : LabsHub
    {
        /// <summary>
        /// Client method used when a message reports a null method name.
        /// </summary>
        private const string SystemNotification = "SystemNotification";

        /// <summary>
        ///  Notification Hub that was injected on Constructor
        /// </summary>
        private readonly IHubContext<THub> _hub;

        #region Contructors

        /// <summary>
        ///  Initialize the Notification services with the injected SignalR Hub
        /// </summary>
        /// <param name="hub">The SignalR Hub that the system will use to dispatch Message to</param>
        protected LabsMessageSender(IHubContext<THub> hub)
        {
            this._hub = hub;
        }

        #endregion Contructors

        /// <summary>
        ///  Send Message to a specified list of connection
        /// </summary>
        /// <param name="clients">The SignalR Client Proxy to process</param>
        /// <param name="message">The message to process</param>
        /// <param name="cancellationToken">A cancellation token to interrupt the processing</param>
        /// <typeparam name="T">
        ///  A Message object implementing <see cref="ILabsMessage"/> interface.
        /// </typeparam>
        /// <returns>an awaitable <see cref="Task"/>.</returns>
        protected Task SendToClients<T>(IClientProxy clients, T message, CancellationToken cancellationToken)
            where T : ILabsMessage
        {
            // The whole message object is the single argument, so the client handler receives the
            // message itself, including its method name if that is serialized.
            return clients.SendAsync(message.GetMethod() ?? SystemNotification, message, cancellationToken);
        }

        #region ILabsMessageSender Implementation

        /// <inheritdoc />
        public Task BroadcastAsync<T>(T message, CancellationToken cancellationToken = default)
            where T : ILabsMessage
        {
            // Reaches every connection on this hub, and across servers only when a backplane is
            // configured.
            return this.SendToClients(this._hub.Clients.All, message, cancellationToken);
        }

        /// <inheritdoc />
        public Task BroadcastExceptAsync<T>(
            IEnumerable<string> excludeConnections,
            T                   message,
            CancellationToken   cancellationToken = default
        ) where T : ILabsMessage
        {
            // Exclusion is by connection id, not user id; one user's other connections still
            // receive the message.
            return this.SendToClients(this._hub.Clients.AllExcept(excludeConnections), message, cancellationToken);
        }

        /// <inheritdoc />
        public Task SendToGroupAsync<T>(string group, T message, CancellationToken cancellationToken = default)
            where T : ILabsMessage
        {
            // A group with no members completes without error and delivers nothing.
            return this.SendToClients(this._hub.Clients.Group(group), message, cancellationToken);
        }

        /// <inheritdoc />
        public Task SendToGroupExcept<T>(
            string group,
            IEnumerable<string> excludeConnections,
            T                   message,
            CancellationToken   cancellationToken = default
        ) where T : ILabsMessage
        {
            // Same connection-id exclusion as the broadcast variant, limited to the group's
            // members.
            return this.SendToClients(this._hub.Clients.GroupExcept(group, excludeConnections), message, cancellationToken);
        }

        /// <inheritdoc />
        public Task SendToUserAsync<T>(string userId, T message, CancellationToken cancellationToken = default)
            where T : ILabsMessage
        {
            // The user id is matched by SignalR's user identifier provider, and every connection
            // of that user receives the message.
            return this.SendToClients(this._hub.Clients.User(userId), message, cancellationToken);
        }

        /// <inheritdoc />
        public Task SendToUsersAsync<T>(
            IEnumerable<string> usersId,
            T                   message,
            CancellationToken   cancellationToken = default
        ) where T : ILabsMessage
        {
            // Each listed user receives it on all of their connections; an empty list sends to
            // nobody.
            return this.SendToClients(this._hub.Clients.Users(usersId), message, cancellationToken);
        }

        #endregion ILabsMessageSender Implementation
    }
}
