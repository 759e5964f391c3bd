/*
 * Token DTO without mapping attributes, so its token string and validity window are set by hand.
 */
using Aldavo.Brinebex.Identity.Model.Dto.Contracts;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.Auth;

public class AuthenticationTokenBaseDto : IAuthenticationToken {
    public string Token { get; set; } = string.Empty;
    public DateTime ExpiresAt { get; set; }
    public DateTime From { get; set; }
}
