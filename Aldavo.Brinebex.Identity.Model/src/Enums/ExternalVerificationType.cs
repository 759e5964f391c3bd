/*
 * Kinds of external verification; EstateUserCode is 1, CustomerTaxCode is 2.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums;

public enum ExternalVerificationType
{
    None = 0,
    EstateUserCode = 1 << 0,
    CustomerTaxCode = 1 << 1,
}
