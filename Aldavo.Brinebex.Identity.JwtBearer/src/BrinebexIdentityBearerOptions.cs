using Microsoft.AspNetCore.Authentication;

namespace Aldavo.Brinebex.Identity.JwtBearer;

/// <summary>
///     Options for Brinebex Identity Authentication
/// </summary>
public class BrinebexIdentityBearerOptions
{
    /// <summary>
    ///     Indicate whether to use the internal cache for the initial authentication,
    ///     by default it is set to <c>true</c>
    /// </summary>
    public bool UseCache { get; set; } = true;
}
