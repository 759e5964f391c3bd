using Aldavo.Labs.AspNetCore.Hub.Interfaces;

namespace Aldavo.Labs.AspNetCore.Hub
{
    /// <summary>
    /// Carries the client method name; derived message types add the payload fields that get
    /// serialized with it.
    /// </summary>
    public class LabsMessage : ILabsMessage
    {
        #region Properties

        /// <summary>
        ///  The hub's method to dispatch the notification to
        /// </summary>
        private readonly string _method;

        #endregion Properties

        #region Constructors

        /// <summary>
        ///  Initialize the notification model along with the SignalR's method name
        /// </summary>
        /// <param name="method">
        ///  The method name on which the SignalR client will perform the "onXXX" method
        /// </param>
        public LabsMessage(string method)
        {
            // Stored as given with no check, so a null or empty name is passed on to the sender
            // unchanged.
            this._method = method;
        }

        #endregion Constructors

        #region ILabsMessage Implementation

        /// <inheritdoc />
        public string GetMethod()
        {
            // Read on every send to pick the client handler name.
            return this._method;
        }

        #endregion ILabsMessage Implementation
    }
}
