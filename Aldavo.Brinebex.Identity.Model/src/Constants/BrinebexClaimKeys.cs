/*
 * Claim type URIs under which the application, user and token identifiers are stored, reusing
 * standard WS-* identity claim schema names.
 */
namespace Aldavo.Brinebex.Identity.Model.Constants
{
    public static class BrinebexClaimKeys
    {
        public const string IdentityApplicationId = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/webpage";
        public const string IdentityUserId        = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";
        public const string IdentityTokenId       = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid";
    }
}
