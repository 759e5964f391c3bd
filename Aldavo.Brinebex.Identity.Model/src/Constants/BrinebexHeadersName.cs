/*
 * Name of the HTTP request header that carries the identity application identifier.
 */
namespace Aldavo.Brinebex.Identity.Model.Constants
{
    public static class BrinebexHeadersName
    {
        public const string IdentityApplicationId = "X-Brinebex-ApplicationId";
    }
}
