using Aldavo.Brinebex.Identity.JwtBearer;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;
using Aldavo.Labs.AspNetCore.EndpointRouting;
using Aldavo.Labs.AspNetCore.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Example.Endpoints.Applications;

public class CurrentApplication : AsyncEndpoint.WithoutRequest.WithActionResult<IdentityApplicationBaseDto>
{
    private readonly BrinebexIdentityUser _identityUser;

    public CurrentApplication(BrinebexIdentityUser identityUser) => _identityUser = identityUser;

    /// <summary>
    /// The application of this request: the signed-in user's, else the one named by the
    /// X-Brinebex-ApplicationId header or by the application query parameter.
    /// </summary>
    /// <returns>The application with its URLs, campaigns and orders</returns>
    /// <exception cref="NotFoundException">The request names no known application</exception>
    [HttpGet("current")]
    [AllowAnonymous]
    [ApiDocsName("Current application")]
    [ApiDocsSection("Identity")]
    [ApiDocsTag("Applications")]
    public override Task<ActionResult<IdentityApplicationBaseDto>> HandleAsync(CancellationToken cancellationToken = default)
    {
        if (!_identityUser.HasApplication)
            throw new NotFoundException();

        return Task.FromResult<ActionResult<IdentityApplicationBaseDto>>(_identityUser.Application);
    }
}
