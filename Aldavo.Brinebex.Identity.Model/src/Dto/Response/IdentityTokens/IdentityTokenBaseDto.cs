/*
 * Token DTO mapped from IdentityToken: Value becomes Token and CreatedAt becomes From, and
 * implementing IAuthenticationToken lets it fill the token slots of AuthDataBaseDto.
 */
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Dto.Contracts;
using Aldavo.Brinebex.Identity.Model.Entities;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityTokens;

[AutoMap(typeof(IdentityToken))]
public class IdentityTokenBaseDto : IAuthenticationToken {
    [SourceMember(nameof(IdentityToken.Value))]
    public string Token { get; set; } = string.Empty;
    [SourceMember(nameof(IdentityToken.ExpiresAt))]
    public DateTime ExpiresAt { get; set; }
    [SourceMember(nameof(IdentityToken.CreatedAt))]
    public DateTime From { get; set; }
}
