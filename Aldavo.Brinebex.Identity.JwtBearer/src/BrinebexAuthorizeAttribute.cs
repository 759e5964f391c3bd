using Microsoft.AspNetCore.Authorization;

namespace Aldavo.Brinebex.Identity.JwtBearer;

/// <summary>
///     Decorates an Action or an Entire Controller if authentication is required
/// </summary>
public class BrinebexAuthorizeAttribute : AuthorizeAttribute
{
    /// <summary>
    ///     Default constructor for <see cref="BrinebexAuthorizeAttribute" />
    /// </summary>
    public BrinebexAuthorizeAttribute() => AuthenticationSchemes = "BrinebexIdentity.Scheme";
}
