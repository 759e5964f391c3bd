/*
 * Smallest user view mapped from IdentityUser, holding the id, the username and the verification
 * state.
 */
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Entities;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityUsers;

[AutoMap(typeof(IdentityUser))]
public class IdentityUserDiscoverDto {
    [SourceMember(nameof(IdentityUser.Id))]
    public Guid Id { get; set; }
    [SourceMember(nameof(IdentityUser.Username))]
    public string Username { get; set; } = string.Empty;
    [SourceMember(nameof(IdentityUser.EmailVerifiedAt))]
    public DateTime? EmailVerifiedAt { get; set; }
    /// <summary>
    /// MustCompleteRegistration is computed on the entity from the password, so the mapped value is
    /// true whenever the user has no password set.
    /// </summary>
    [SourceMember(nameof(IdentityUser.MustCompleteRegistration))]
    public bool MustCompleteRegistration { get; set; }
    [SourceMember(nameof(IdentityUser.IsExternalVerified))]
    public bool IsExternalVerified { get; set; }
}
