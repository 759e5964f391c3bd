/*
 * Lists three routing setups: controllers only, controllers with views, or MVC.
 */
namespace Aldavo.Labs.AspNetCore.EndpointRouting.Configuration
{
    public enum EndpointRoutingMode
    {
        ControllersOnly,
        ControllersWithView,
        Mvc
    }
}
