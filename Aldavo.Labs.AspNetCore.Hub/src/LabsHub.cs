using Microsoft.AspNetCore.SignalR;
using Serilog;

namespace Aldavo.Labs.AspNetCore.Hub
{
    /// <summary>
    ///  Hub which all other NetCore SignalR Hub should inherit from
    /// </summary>
    public abstract class LabsHub : Microsoft.AspNetCore.SignalR.Hub
    {
        #region Services

        /// <summary>
        ///  Hub logger
        /// </summary>
        protected readonly Serilog.ILogger Logger;

        #endregion Services

        #region Constructors

        /// <summary>
        ///  The default constructor
        /// </summary>
        /// <param name="logger">The Services Logger instance</param>
        protected LabsHub(Serilog.ILogger logger)
        {
            // Held for derived hubs; this class only uses it to report faulted disconnects.
            this.Logger = logger;
        }

        #endregion Constructors

        #region Override Method(s)

        /// <inheritdoc />
        public override Task OnDisconnectedAsync(Exception? exception)
        {
            // Log any errors
            if (exception != null)
            {
                // A null exception means a clean close, so only abnormal disconnects are logged as
                // errors.
                this.Logger.Error(exception, "An error occurred on Client Disconnecting");
            }

            // Still delegate to the base so the framework's own disconnect handling runs after
            // logging.
            return base.OnDisconnectedAsync(exception);
        }

        #endregion Override Method(s)

    }
}
