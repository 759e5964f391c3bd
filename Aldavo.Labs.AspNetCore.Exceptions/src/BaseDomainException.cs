using System.Net;

namespace Aldavo.Labs.AspNetCore.Exceptions;

/// <summary>
/// An error of the application's domain, answered to the client with its title, detail and status
/// code.
/// </summary>
public class BaseDomainException : Exception
{
    public string Title { get; }
    public string Detail { get; }
    public HttpStatusCode StatusCode { get; }

    public BaseDomainException(HttpStatusCode statusCode, string title, string detail) : base(detail)
    {
        StatusCode = statusCode;
        Title = title;
        Detail = detail;
    }
}
