/*
 * Public view of an application URL, mapped by AutoMapper from the IdentityApplicationUrl entity,
 * with each property read from the member of the same name. The entity's Value, SortOrder,
 * ApplicationId and timestamps are not carried, so the DTO gives a link's kind, visibility, label,
 * slug and whether acceptance is required.
 */
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Entities;
using Aldavo.Brinebex.Identity.Model.Enums;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplicationUrls;

[AutoMap(typeof(IdentityApplicationUrl))]
public class IdentityApplicationUrlBaseDto {
    [SourceMember(nameof(IdentityApplicationUrl.Id))]
    public Guid Id { get; set; }
    [SourceMember(nameof(IdentityApplicationUrl.Type))]
    public IdentityApplicationUrlType Type { get; set; }
    [SourceMember(nameof(IdentityApplicationUrl.Visibility))]
    public IdentityApplicationUrlVisibility Visibility { get; set; }
    [SourceMember(nameof(IdentityApplicationUrl.Name))]
    public string Name { get; set; } = string.Empty;
    [SourceMember(nameof(IdentityApplicationUrl.Slug))]
    public string Slug { get; set; } = string.Empty;
    [SourceMember(nameof(IdentityApplicationUrl.AcceptanceRequired))]
    public bool AcceptanceRequired { get; set; }
}
