/*
 * A domain error answered with status 401, asking for an access token.
 */
using System.Net;

namespace Aldavo.Labs.AspNetCore.Exceptions;

public class UnauthorizedException : BaseDomainException
{
    public UnauthorizedException() : base(HttpStatusCode.Unauthorized, "Unauthorized", "A valid access token is required.")
    {
    }
}
