/*
 * Result of a successful authentication: the account plus access and refresh tokens, typed by
 * interface so any token DTO fits, and non-null by default.
 */
using Aldavo.Brinebex.Identity.Model.Dto.Contracts;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityUsers;
namespace Aldavo.Brinebex.Identity.Model.Dto.Response.Auth;

public class AuthDataBaseDto {
    public IdentityUserBaseDto Account { get; set; } = new IdentityUserBaseDto();
    public IAuthenticationToken AccessToken { get; set; } = new AuthenticationTokenBaseDto();
    public IAuthenticationToken RefreshToken { get; set; } = new AuthenticationTokenBaseDto();
}
