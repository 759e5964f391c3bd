/*
 * Query string parameter names for passing the application, ticket, identity token, user and
 * access token values in request URLs.
 */
namespace Aldavo.Brinebex.Identity.Model.Constants
{
    public static class BrinebexQueryParamKeys
    {
        public const string IdentityApplicationId = "application";
        public const string IdentityTicket        = "ticket";
        public const string IdentityToken         = "token";
        public const string IdentityUserId        = "user";
        public const string AccessToken           = "access_token";
    }
}
