/*
 * Top-level AddLabsHub options; UseBackplane decides whether BackplaneOptions is read at all.
 */
namespace Aldavo.Labs.AspNetCore.Hub.Configurations
{
    public class LabsHubOptions
    {
        #region Properties

        public bool                   UseBackplane      { get; set; }
        /// <summary>
        /// Starts as an empty instance, so AddLabsHub can read it directly.
        /// </summary>
        public LabsHubBackplaneOptions BackplaneOptions { get; set; } = new LabsHubBackplaneOptions();

        #endregion Properties
    }
}
