/*
 * Ticket entity keyed by its token string and tied to a token through TokenId, with UsedAt staying
 * null until it is set.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Cryptography;

namespace Aldavo.Brinebex.Identity.Model.Entities;

[Table("Users.Tokens.Tickets")]
public class IdentityTicket {
    /// <summary>
    /// Base64 of fresh random bytes, so 32 bytes give 44 characters, and a negative count throws.
    /// </summary>
    public static string GenerateToken(int bytes) => Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes));
    
    [Key][Required]
    public string Value { get; set; } = null!;
    [Required]
    public Guid TokenId { get; set; }
    
    [Required]
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    [Required]
    public DateTime ExpiresAt { get; set; }
    
    public DateTime? UsedAt { get; set; }
}
