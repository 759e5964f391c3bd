/*
 * Application fields shared by requests and responses, with validation attributes for incoming
 * data. ReverseMap makes AutoMapper register both the IdentityApplication-to-DTO map and its
 * reverse, so a validated request can be copied onto an entity.
 */
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Entities;
using Aldavo.Brinebex.Identity.Model.Enums;
using Aldavo.Labs.Utilities.Validators;

namespace Aldavo.Brinebex.Identity.Model.Dto.Shared.Applications;

[AutoMap(typeof(IdentityApplication), ReverseMap = true)]
public class IdentityApplicationBaseData {
    /// <summary>
    /// MaxLength 64 matches the entity's limit on Name.
    /// </summary>
    [NotEmptyString] [MaxLength(64)][SourceMember(nameof(IdentityApplication.Name))] 
    public string Name { get; set; } = string.Empty;
    [MaxLength(255)][SourceMember(nameof(IdentityApplication.Description))]
    public string? Description { get; set; }
    /// <summary>
    /// The Url attribute treats null as valid, so LogoUrl may be omitted; a non-null value must be
    /// an absolute http, https or ftp address.
    /// </summary>
    [Url][SourceMember(nameof(IdentityApplication.LogoUrl))]
    public string? LogoUrl { get; set; }
    [SourceMember(nameof(IdentityApplication.ColorScheme))]
    public IdentityApplicationColorScheme ColorScheme { get; set; }
    
    [SourceMember(nameof(IdentityApplication.IdentityProvider))]
    public IdentityProvider IdentityProvider { get; set; }
    [SourceMember(nameof(IdentityApplication.IdentityType))]
    public IdentityType IdentityType { get; set; }
    [SourceMember(nameof(IdentityApplication.ExternalVerificationType))]
    public ExternalVerificationType ExternalVerificationType { get; set; }
    
    [NotEmptyString][Url][SourceMember(nameof(IdentityApplication.RedirectUri))]
    public string RedirectUri { get; set; } = string.Empty;
}
