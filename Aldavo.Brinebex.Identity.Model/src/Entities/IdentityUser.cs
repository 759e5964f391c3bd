/*
 * User entity belonging to one application, holding credentials, profile data and verification
 * state, and owning its tokens. Id and CreatedAt are set on construction. MustCompleteRegistration
 * is not stored; it is computed on each read, so it is true for a user with a null or empty
 * Password and turns false once one is set.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Aldavo.Brinebex.Identity.Model.Enums;

namespace Aldavo.Brinebex.Identity.Model.Entities;

[Table("Users")]
public class IdentityUser {
    [Key][Required]
    public Guid Id { get; set; } = Guid.NewGuid();
    [Required]
    public Guid ApplicationId { get; set; }

    [Required][MaxLength(32)]
    public string Username { get; set; } = null!;
    [MaxLength(128)]
    public string? Password { get; set; }
    [MaxLength(128)]
    public string? Email { get; set; }
    
    [Required]
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? RegisteredAt { get; set; }
    public DateTime? EmailVerifiedAt { get; set; }
    /// <summary>
    /// The verification code is stored here but not exposed by the user DTOs.
    /// </summary>
    public int? EmailVerificationCode { get; set; }
    
    public bool IsExternalVerified { get; set; }
    
    [NotMapped]
    public bool MustCompleteRegistration => string.IsNullOrEmpty(Password);

    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public Gender Gender { get; set; }
    
    [Obsolete]
    public string? FiscalCode { get; set; }
    [Obsolete]
    public string? TaxCode { get; set; }
    [Obsolete]
    public DateTime? TosAcceptedAt { get; set; }
    [Obsolete]
    public DateTime? PrivacyPolicyAcceptedAt { get; set; }
    
    public IdentityApplication Application { get; set; } = null!;
    public ICollection<IdentityToken> Tokens { get; set; } = new HashSet<IdentityToken>();
}
