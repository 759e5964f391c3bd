/*
 * Identifier kinds a user may authenticate with; Unknown is the zero value.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums
{
    public enum IdentityProvider
    {
        Unknown = 0,

        Email = 1,
        FiscalCode = 2,
        TaxCode = 3,
        Username = 4,
        
        DigitalIdentity = 5
    }
}
