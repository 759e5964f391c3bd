/*
 * Pairs the application and user resolved for an access token; both start as empty instances, so
 * neither is null by default.
 */
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityUsers;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.Auth;

public class ValidatedAccessTokenBaseDto {
    public IdentityApplicationBaseDto Application { get; set; } = new IdentityApplicationBaseDto();
    public IdentityUserBaseDto User { get; set; } = new IdentityUserBaseDto();
}
