/*
 * Answers a GET by route id by asking the identity client for that application, returning it when
 * found and throwing NotFoundException when the client gives null.
 */
using Aldavo.Brinebex.Identity.Client;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;
using Aldavo.Labs.AspNetCore.EndpointRouting;
using Aldavo.Labs.AspNetCore.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Example.Endpoints.Applications;

/// <summary>
/// The {id:guid} route constraint keeps ids that are not guids from matching this endpoint, so
/// HandleAsync always gets a parsed Guid.
/// </summary>
public class GetApplication : AsyncEndpoint.WithRequest<Guid>.WithActionResult<IdentityApplicationBaseDto>
{
    /// <summary>
    /// Each request makes its own lookup through this client; the endpoint caches nothing.
    /// </summary>
    private readonly BrinebexIdentityClient _identityClient;

    public GetApplication(BrinebexIdentityClient identityClient) => _identityClient = identityClient;

    /// <summary>
    /// An application of the Brinebex Identity service.
    /// </summary>
    /// <param name="request">The application id</param>
    /// <param name="cancellationToken">Cancels the request</param>
    /// <returns>The application with its URLs, campaigns and orders</returns>
    [HttpGet("{id:guid}")]
    [AllowAnonymous]
    [ApiDocsName("Application by id")]
    [ApiDocsSection("Identity")]
    [ApiDocsTag("Applications")]
    [ApiDocsError(typeof(NotFoundException))]
    public override async Task<ActionResult<IdentityApplicationBaseDto>> HandleAsync([FromRoute(Name = "id")] Guid request, CancellationToken cancellationToken = default)
        => await _identityClient.GetApplicationAsync(request) ?? throw new NotFoundException();
}
