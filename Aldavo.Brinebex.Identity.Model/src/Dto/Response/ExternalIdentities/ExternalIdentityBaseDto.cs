/*
 * Identity DTO with optional names and email and an IdentityType; its Id is an int, and it has no
 * mapping attributes.
 */
using Aldavo.Brinebex.Identity.Model.Enums;

namespace Aldavo.Brinebex.Identity.Model.Dto.Response.ExternalIdentities;

public class ExternalIdentityBaseDto {
    public int Id { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    
    public IdentityType Type { get; set; }
}
