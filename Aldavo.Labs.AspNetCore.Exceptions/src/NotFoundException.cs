/*
 * A domain error answered with status 404 and fixed texts.
 */
using System.Net;

namespace Aldavo.Labs.AspNetCore.Exceptions;

public class NotFoundException : BaseDomainException
{
    public NotFoundException() : base(HttpStatusCode.NotFound, "Not Found", "The requested resource was not found.")
    {
    }
}
