/*
 * A domain error answered with status 405, a fixed title and a fixed detail.
 */
using System.Net;

namespace Aldavo.Labs.AspNetCore.Exceptions;

public class MethodNotAllowedException : BaseDomainException
{
    public MethodNotAllowedException() : base(HttpStatusCode.MethodNotAllowed, "Method Not Allowed", "The requested method is not allowed on this resource.")
    {
    }
}
