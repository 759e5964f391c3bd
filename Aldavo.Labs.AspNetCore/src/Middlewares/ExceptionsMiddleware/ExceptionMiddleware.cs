/*
 * Turns errors from requests routed to API controllers into application/problem+json responses.
 * Requests whose endpoint has no ApiControllerAttribute pass through untouched. A domain
 * exception, thrown directly or as the direct inner exception, supplies its own title, detail and
 * status. Anything else is logged through Serilog with its messages and stack traces and answered
 * with a fixed 500 body.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Aldavo.Labs.AspNetCore.Exceptions;
using Aldavo.Labs.Services.Serializer.JsonSerializer;
using Serilog;

namespace Aldavo.Labs.AspNetCore.Middlewares.ExceptionsMiddleware;

using System.Net;

internal class ExceptionMiddleware : IMiddleware {
    private readonly IJsonSerializer _jsonSerializer;
    private readonly ILogger _logger;

    public ExceptionMiddleware(ILogger logger, IJsonSerializer jsonSerializer) {
        _logger = logger;
        _jsonSerializer = jsonSerializer;
    }

    public async Task InvokeAsync(HttpContext context, RequestDelegate next) {
        // An endpoint exists only after routing has matched the request. For an unknown path the
        // endpoint is null, so the request passes straight through with no problem body.
        var endpoint = context.GetEndpoint();
        var metadata = endpoint?.Metadata.GetMetadata<ApiControllerAttribute>();

        if (metadata == null) {
            await next(context);
            return;
        }

        try {
            await next(context);

            // A 404 or 405 set without throwing and without a body is rethrown, so it gets the
            // same problem body as a thrown error; a response already started keeps its own body.
            if (!context.Response.HasStarted) {
                switch (context.Response.StatusCode) {
                    case (int)HttpStatusCode.NotFound:
                        throw new NotFoundException();
                    
                    case (int)HttpStatusCode.MethodNotAllowed:
                        throw new MethodNotAllowedException();
                }
            }
        } catch (Exception e) {
           await HandleExceptionAsync(context, e);
        }
    }

    private async Task HandleExceptionAsync(HttpContext ctx, Exception exception) {
        ProblemDetails problem;
        int code;

        // Only one level is unwrapped. If the direct InnerException is a BaseDomainException, its
        // status and texts are used instead of the wrapper's. A domain exception nested deeper
        // falls to the 500 branch.
        var responseException = (exception.InnerException as BaseDomainException) ?? exception;
        if (responseException is BaseDomainException domainException) {
            problem = new ProblemDetails {
                Type = "https://tools.ietf.org/html/rfc7231#section-6.6.1",
                Title = domainException.Title,
                Status = (int)domainException.StatusCode,
                Instance = ctx.Request.Path,
                Detail = domainException.Detail
            };

            code = (int)domainException.StatusCode;
        } else {
            // Messages and stack traces go only to the log, each line indented under its message;
            // the client gets a fixed text.
            var messageStrings = new List<string>() {
                "UnhandledException:",
            };

            // The stack trace is added only when the message is non-empty, and is indented one
            // step deeper than the message.
            if (!string.IsNullOrEmpty(exception.Message)) {
                messageStrings.Add("\t - " + exception.Message);
                if (!string.IsNullOrEmpty(exception.StackTrace)) {
                    messageStrings.Add(string.Join("\n", exception.StackTrace.Split("\n").Select(l => "\t   " + l)));
                }
            }

            // Only the first inner exception is logged, and only when its message is non-empty.
            if (exception.InnerException != null && !string.IsNullOrEmpty(exception.InnerException.Message)) {
                messageStrings.Add("\t InnerException:");
                messageStrings.Add("\t\t - " + exception.InnerException.Message);
                if (!string.IsNullOrEmpty(exception.InnerException.StackTrace)) {
                    messageStrings.Add(
                        string.Join("\n", exception.InnerException.StackTrace.Split("\n").Select(l => "\t\t   " + l))
                    );
                }
            }

            _logger.Error(string.Join("\n", messageStrings));

            problem = new ProblemDetails {
                Type = "https://tools.ietf.org/html/rfc7231#section-6.6.1",
                Title = "Internal Server Error",
                Status = (int)HttpStatusCode.InternalServerError,
                Instance = ctx.Request.Path,
                Detail = "An unexpected error occurred while processing the request."
            };

            code = (int)HttpStatusCode.InternalServerError;
        }

        // Status and content type are set before the body is written, because headers go out with
        // the first write.
        ctx.Response.ContentType = "application/problem+json";
        ctx.Response.StatusCode = code;

        var serialized = _jsonSerializer.Serialize(problem);
        await ctx.Response.WriteAsync(serialized);
    }
}
