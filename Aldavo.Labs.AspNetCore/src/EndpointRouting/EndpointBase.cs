/*
 * Base controller whose route joins the optional prefix, the API version and a path built from the
 * namespace.
 */
using Microsoft.AspNetCore.Mvc;

namespace Aldavo.Labs.AspNetCore.EndpointRouting;

[ApiController]
[ApiVersion("1")]
[Route("[routePrefix]v{version:apiVersion}/[namespace]")]
public abstract class EndpointBase : ControllerBase { }
