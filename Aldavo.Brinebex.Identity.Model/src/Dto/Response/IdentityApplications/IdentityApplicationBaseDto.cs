/*
 * Application DTO that adds the id, the link-derived id lists and the URL list to the shared
 * application fields, mapped from IdentityApplication.
 */
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Dto.Shared.Applications;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplicationUrls;
using Aldavo.Brinebex.Identity.Model.Entities;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;

[AutoMap(typeof(IdentityApplication))]
public class IdentityApplicationBaseDto : IdentityApplicationBaseData {
    [SourceMember(nameof(IdentityApplication.Id))]
    public Guid Id { get; set; }
    /// <summary>
    /// GestoCampaignsId and OrdersId are computed on the entity from Links, so both are empty
    /// unless Links was populated.
    /// </summary>
    [SourceMember(nameof(IdentityApplication.GestoCampaignsId))]
    public IEnumerable<int> GestoCampaignsId { get; set; } = Array.Empty<int>();
    [SourceMember(nameof(IdentityApplication.OrdersId))]
    public IEnumerable<int> OrdersId { get; set; } = Array.Empty<int>();
    /// <summary>
    /// AutoMapper maps each entity Urls item through IdentityApplicationUrlBaseDto's map; an entity
    /// with no Urls yields an empty sequence.
    /// </summary>
    [SourceMember(nameof(IdentityApplication.Urls))]
    public IEnumerable<IdentityApplicationUrlBaseDto> Urls { get; set; } = Array.Empty<IdentityApplicationUrlBaseDto>();
}
