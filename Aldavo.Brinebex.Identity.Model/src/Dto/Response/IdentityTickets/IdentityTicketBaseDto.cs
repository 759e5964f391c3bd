/*
 * Ticket DTO mapped from IdentityTicket: Value becomes Token and CreatedAt becomes From, and
 * implementing IAuthenticationToken lets it fill the token slots of AuthDataBaseDto.
 */
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using Aldavo.Brinebex.Identity.Model.Dto.Contracts;
using Aldavo.Brinebex.Identity.Model.Entities;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityTickets;

[AutoMap(typeof(IdentityTicket))]
public class IdentityTicketBaseDto : IAuthenticationToken {
    [SourceMember(nameof(IdentityTicket.Value))]
    public string Token { get; set; } = string.Empty;
    [SourceMember(nameof(IdentityTicket.ExpiresAt))]
    public DateTime ExpiresAt { get; set; }
    [SourceMember(nameof(IdentityTicket.CreatedAt))]
    public DateTime From { get; set; }
}
