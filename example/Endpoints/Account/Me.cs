/*
 * An endpoint that answers the user of the request's access token. It copies the user's fields one
 * by one from the injected BrinebexIdentityUser into a SignedInUser. It reads no body and does no
 * I/O, so it returns an already completed task.
 */
using Aldavo.Brinebex.Identity.JwtBearer;
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;
using Aldavo.Labs.AspNetCore.EndpointRouting;
using Aldavo.Labs.AspNetCore.EndpointRouting.Attributes;
using Microsoft.AspNetCore.Mvc;

namespace Example.Endpoints.Account;

/// <summary>
/// The tests reach this endpoint at /api/v1/signed-in-user.
/// </summary>
[Namespace("SignedInUser")]
public class Me : AsyncEndpoint.WithoutRequest.WithActionResult<SignedInUser>
{
    /// <summary>
    /// The handler reads User and Application here without null checks. The tests show that
    /// requests without a valid token get 401 and never receive this answer.
    /// </summary>
    private readonly BrinebexIdentityUser _identityUser;

    public Me(BrinebexIdentityUser identityUser) => _identityUser = identityUser;

    /// <summary>
    /// The user of the access token given in the Authorization header.
    /// </summary>
    /// <returns>The signed-in user</returns>
    [HttpGet]
    [BrinebexAuthorize]
    [ApiDocsName("Signed-in user")]
    [ApiDocsSection("Account")]
    [ApiDocsTag("Profile")]
    public override Task<ActionResult<SignedInUser>> HandleAsync(CancellationToken cancellationToken = default)
        => Task.FromResult<ActionResult<SignedInUser>>(new SignedInUser
        {
            Id = _identityUser.User.Id,
            Username = _identityUser.User.Username,
            Email = _identityUser.Email,
            FirstName = _identityUser.User.FirstName,
            LastName = _identityUser.User.LastName,
            Gender = _identityUser.User.Gender,
            FiscalCode = _identityUser.FiscalCode,
            TaxCode = _identityUser.TaxCode,
            ApplicationId = _identityUser.Application.Id,
            ApplicationName = _identityUser.Application.Name,
            IdentityProvider = _identityUser.Application.IdentityProvider,
            GestoCampaignsId = _identityUser.GestoCampaignsId,
            OrdersId = _identityUser.OrdersId
        });
}
