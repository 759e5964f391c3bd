/*
 * Link targets for an application; members after Unknown take values 1–4.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums
{
    public enum IdentityApplicationLinkReference
    {
        Unknown = 0,
        CompanyId,
        OrderId,
        GestoCampaignId,
        SnapId
    }
}
