/*
 * Admin view of an application, mapped by AutoMapper from IdentityApplication: everything in
 * IdentityApplicationBaseDto plus the entity's allowed URL, intent flags, enabled state and token
 * and ticket settings.
 */
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Entities;
using Aldavo.Brinebex.Identity.Model.Enums;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;

[AutoMap(typeof(IdentityApplication))]
public class IdentityApplicationAdminDto : IdentityApplicationBaseDto {
    [SourceMember(nameof(IdentityApplication.AllowedUrl))]
    public string? AllowedUrl { get; set; }
    [SourceMember(nameof(IdentityApplication.Intent))]
    public IdentityApplicationIntent Intent { get; set; }
    [SourceMember(nameof(IdentityApplication.IsEnabled))]
    public bool IsEnabled { get; set; }
    /// <summary>
    /// The validity and byte-size settings stay nullable as in the entity, so a null here means the
    /// application has no value stored for that setting.
    /// </summary>
    [SourceMember(nameof(IdentityApplication.AccessTokenValidity))]
    public int? AccessTokenValidity { get; set; }
    [SourceMember(nameof(IdentityApplication.IdentityTicketBytes))]
    public int? IdentityTicketBytes { get; set; }
    [SourceMember(nameof(IdentityApplication.IdentityTicketValidity))]
    public int? IdentityTicketValidity { get; set; }
    [SourceMember(nameof(IdentityApplication.IdentityTokenBytes))]
    public int? IdentityTokenBytes { get; set; }
    [SourceMember(nameof(IdentityApplication.IdentityTokenValidity))]
    public int? IdentityTokenValidity { get; set; }
}
