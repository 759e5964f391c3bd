/*
 * Account categories for an identity, with None as the zero default.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums
{
    public enum IdentityType
    {
        None = 0,
        Customer = 1,
        YardAccount = 2,
        BasicAccount = 3
    }
}
