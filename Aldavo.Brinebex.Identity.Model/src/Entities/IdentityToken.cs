/*
 * Token entity for a user, keyed by its token string but also holding a separate Guid Id. It
 * records who created and last used it, when and by whom it was revoked, and the last client seen.
 * A new instance starts with CreatedAt and LastUsedAt at the current UTC time.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Cryptography;

namespace Aldavo.Brinebex.Identity.Model.Entities;

[Table("Users.Tokens")]
public class IdentityToken {
    /// <summary>
    /// Base64 of fresh random bytes, so 64 bytes give 88 characters.
    /// </summary>
    public static string GenerateToken(int bytes) => Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes));

    [Key][Required]
    public string Value { get; set; } = null!;
    [Required]
    public Guid Id { get; set; } = Guid.NewGuid();
    [Required]
    public Guid UserId { get; set; }
    
    [Required]
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    [Required]
    public DateTime ExpiresAt { get; set; }
    [Required]
    public DateTime LastUsedAt { get; set; } = DateTime.UtcNow;
    
    [Required]
    public string CreatedBy { get; set; } = null!;
    [Required]
    public string LastUsedBy { get; set; } = null!;
    
    public DateTime? RevokedAt { get; set; }
    public string? RevokedBy { get; set; }
    
    public string? LastOperatingSystem { get; set; }
    public string? LastBrowser { get; set; }
    public string? LastDevice { get; set; }
    
    public IdentityUser User { get; set; } = null!;
}
