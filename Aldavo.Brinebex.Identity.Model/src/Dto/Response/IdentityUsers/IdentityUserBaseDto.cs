/*
 * Fuller user view mapped from IdentityUser, adding email, creation and registration times, names
 * and gender to the fields of IdentityUserDiscoverDto. Because it inherits the discover DTO, one
 * map fills both sets, while the entity's Password and EmailVerificationCode are not carried.
 */
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Entities;
using Aldavo.Brinebex.Identity.Model.Enums;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityUsers;

[AutoMap(typeof(IdentityUser))]
public class IdentityUserBaseDto : IdentityUserDiscoverDto {
    [SourceMember(nameof(IdentityUser.Email))]
    public string? Email { get; set; }
    [SourceMember(nameof(IdentityUser.CreatedAt))]
    public DateTime CreatedAt { get; set; }
    [SourceMember(nameof(IdentityUser.RegisteredAt))]
    public DateTime? RegisteredAt { get; set; }
    [SourceMember(nameof(IdentityUser.FirstName))]
    public string? FirstName { get; set; }
    [SourceMember(nameof(IdentityUser.LastName))]
    public string? LastName { get; set; }
    [SourceMember(nameof(IdentityUser.Gender))]
    public Gender Gender { get; set; }
}
