/*
 * Backplane settings that AddLabsHub reads only when UseBackplane is true; any Provider other than
 * "redis" throws.
 */
namespace Aldavo.Labs.AspNetCore.Hub.Configurations
{
    public class LabsHubBackplaneOptions
    {
        public bool AbortOnConnectFail { get; set; } = true;

        public string? ClientName   { get; set; }
        public string? Password     { get; set; }
        public string? Provider     { get; set; }
        /// <summary>
        /// Required for redis; a null Url makes registration throw.
        /// </summary>
        public string? Url          { get; set; }
        public string? User         { get; set; }
    }
}
