/*
 * Response DTO that AutoMapper fills from the IdentityApplicationUrl entity, adding timestamps,
 * sort order, the URL value and the related application to the inherited base fields.
 */
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Dto.Shared.Applications;
using Aldavo.Brinebex.Identity.Model.Entities;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplicationUrls;

[AutoMap(typeof(IdentityApplicationUrl))]
public class IdentityApplicationUrlCompleteDto : IdentityApplicationUrlBaseDto
{
    [SourceMember("CreatedAt")]
    public DateTime CreatedAt { get; set; }
    
    [SourceMember("UpdatedAt")]
    public DateTime UpdatedAt { get; set; }
    
    [SourceMember("SortOrder")]
    public int SortOrder { get; set; }
    
    [SourceMember("Value")]
    public string Value { get; set; } = string.Empty;

    /// <summary>
    /// Starts as an empty instance, so it is not null before mapping.
    /// </summary>
    [SourceMember("Application")] 
    public IdentityApplicationBaseData Application { get; set; } = new ();
}
