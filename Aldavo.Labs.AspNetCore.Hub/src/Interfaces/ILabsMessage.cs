namespace Aldavo.Labs.AspNetCore.Hub.Interfaces
{
    /// <summary>
    /// Every message names the client handler it is dispatched to.
    /// </summary>
    public interface ILabsMessage
    {
        /// <summary>
        ///  The hub's method to dispatch the notification to
        /// </summary>
        string GetMethod();
    }
}
