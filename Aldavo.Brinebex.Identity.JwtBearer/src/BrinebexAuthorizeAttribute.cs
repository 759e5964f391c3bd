using Microsoft.AspNetCore.Authorization;
using Aldavo.Brinebex.Identity.JwtBearer.Scheme;

namespace Aldavo.Brinebex.Identity.JwtBearer;

/// <summary>
///     Decorates an Action or an Entire Controller if authentication is required
/// </summary>
public class BrinebexAuthorizeAttribute : AuthorizeAttribute
{
    /// <summary>
    ///     Default constructor for <see cref="BrinebexAuthorizeAttribute" />
    /// </summary>
    public BrinebexAuthorizeAttribute() => AuthenticationSchemes = BrinebexIdentityAuthHandler.SchemeName;
}
