using Microsoft.AspNetCore.Authentication;

namespace Aldavo.Brinebex.Identity.JwtBearer.Scheme;

/// <summary>
///     Options for <see cref="BrinebexIdentityAuthHandler" />
/// </summary>
public class BrinebexIdentityAuthHandlerOptions : AuthenticationSchemeOptions
{
}
