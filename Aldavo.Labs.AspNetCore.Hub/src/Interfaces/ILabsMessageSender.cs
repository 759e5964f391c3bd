namespace Aldavo.Labs.AspNetCore.Hub.Interfaces
{
    /// <summary>
    /// Sending operations for typed messages; every method returns the send task, and each target
    /// set resolves its connections when the send is made.
    /// </summary>
    public interface ILabsMessageSender
    {
        /// <summary>
        ///  Send Message to all connections
        /// </summary>
        /// <param name="message">The message to send</param>
        /// <param name="cancellationToken">A cancellation token to interrupt the processing</param>
        /// <typeparam name="T">
        ///  A Message object implementing <see cref="ILabsMessage"/> interface.
        /// </typeparam>
        Task BroadcastAsync<T>(T message, CancellationToken cancellationToken = default)
            where T : ILabsMessage;

        /// <summary>
        ///  Send the Message to all connection except the ones in the provided list
        /// </summary>
        /// <param name="excludeConnections">The excluded connection</param>
        /// <param name="message">The message to send</param>
        /// <param name="cancellationToken">A cancellation token to interrupt the processing</param>
        /// <typeparam name="T">
        ///  A Message object implementing <see cref="ILabsMessage"/> interface.
        /// </typeparam>
        Task BroadcastExceptAsync<T>(
            IEnumerable<string> excludeConnections,
            T                   message,
            CancellationToken   cancellationToken = default
        ) where T : ILabsMessage;

        /// <summary>
        ///  Send Message to the group with the specified identifier
        /// </summary>
        /// <param name="group">
        ///  The group identifier to send the message to
        /// </param>
        /// <param name="message">The message to send</param>
        /// <param name="cancellationToken">A cancellation token to interrupt the processing</param>
        /// <typeparam name="T">
        ///  A Message object implementing <see cref="ILabsMessage"/> interface.
        /// </typeparam>
        Task SendToGroupAsync<T>(string group, T message, CancellationToken cancellationToken = default)
            where T : ILabsMessage;

        /// <summary>
        ///  Send the Message to the group's connections except the ones in the provided list
        /// </summary>
        /// <param name="group">
        ///  The group identifier to send the message to
        /// </param>
        /// <param name="excludeConnections">The excluded connection</param>
        /// <param name="message">The message to send</param>
        /// <param name="cancellationToken">A cancellation token to interrupt the processing</param>
        /// <typeparam name="T">
        ///  A Message object implementing <see cref="ILabsMessage"/> interface.
        /// </typeparam>
        Task SendToGroupExcept<T>(
            string              group,
            IEnumerable<string> excludeConnections,
            T                   message,
            CancellationToken   cancellationToken = default
        ) where T : ILabsMessage;

        /// <summary>
        ///  Send the Message to the connections of the specified User Identifier
        /// </summary>
        /// <param name="userId">The user identifier to send the message to</param>
        /// <param name="message">The message to send</param>
        /// <param name="cancellationToken">A cancellation token to interrupt the processing</param>
        /// <typeparam name="T">
        ///  A Message object implementing <see cref="ILabsMessage"/> interface.
        /// </typeparam>
        Task SendToUserAsync<T>(string userId, T message, CancellationToken cancellationToken = default)
            where T : ILabsMessage;

        /// <summary>
        ///  Send the Message to the connections of the specified User Identifiers
        /// </summary>
        /// <param name="usersId">The collection of users to send the message to</param>
        /// <param name="message">The message to send</param>
        /// <param name="cancellationToken">A cancellation token to interrupt the processing</param>
        /// <typeparam name="T">
        ///  A Message object implementing <see cref="ILabsMessage"/> interface.
        /// </typeparam>
        Task SendToUsersAsync<T>(
            IEnumerable<string> usersId,
            T                   message,
            CancellationToken   cancellationToken = default
        ) where T : ILabsMessage;
    }
}
