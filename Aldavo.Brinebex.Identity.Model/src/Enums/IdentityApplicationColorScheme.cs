/*
 * Colour scheme for an application; Green is the zero default.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums
{
    public enum IdentityApplicationColorScheme
    {
        Green = 0,
        Blue  = 1
    }
}
