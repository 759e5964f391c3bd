/*
 * Kinds of URL an application can publish, Other being zero.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums
{
    public enum IdentityApplicationUrlType
    {
        Other          = 0,
        PrivacyPolicy  = 1,
        TermsOfService = 2,
        Technologies   = 3
    }
}
