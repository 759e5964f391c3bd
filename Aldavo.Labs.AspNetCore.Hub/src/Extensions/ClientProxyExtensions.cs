using Microsoft.AspNetCore.SignalR;
using Aldavo.Labs.AspNetCore.Hub.Interfaces;

namespace Aldavo.Labs.AspNetCore.Hub.Extensions
{
    /// <summary>
    /// Helpers for sending a message directly through any client proxy, outside a message sender.
    /// </summary>
    public static class ClientProxyExtensions
    {
        /// <summary>
        ///  Send the specified message to the Client Proxy
        /// </summary>
        /// <param name="clientProxy">The SignalR Client Proxy to send the message to</param>
        /// <param name="message">The message to transfer to the Client Proxy</param>
        public static Task SendAsync(this IClientProxy clientProxy, ILabsMessage message)
        {
            // Unlike the sender there is no fallback method name and no cancellation token here;
            // the method name is sent as returned.
            return clientProxy.SendAsync(message.GetMethod(), message);
        }
    }
}
