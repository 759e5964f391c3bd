/*
 * Application entity stored in the Applications table, owning its links, URLs and users. Defaults
 * make a new instance enabled and email-based, allowed both to authenticate and to sign up, with a
 * fresh Guid. GestoCampaignsId and OrdersId are not stored: they are recomputed on every read by
 * filtering Links.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Aldavo.Brinebex.Identity.Model.Enums;

namespace Aldavo.Brinebex.Identity.Model.Entities;

[Table("Applications")]
public class IdentityApplication {
    [Key][Required]
    public Guid Id { get; set; } = Guid.NewGuid();

    [Required][MaxLength(64)]
    public string Name { get; set; } = null!;
    [MaxLength(255)]
    public string? Description { get; set; }
    [MaxLength(255)]
    public string? LogoUrl { get; set; }
    [Required]
    public IdentityApplicationColorScheme ColorScheme { get; set; }
    
    [Required]
    public IdentityProvider IdentityProvider { get; set; } = IdentityProvider.Email;
    /// <summary>
    /// Intent is a flag combination; the default holds both the Authenticate and the Signup bits.
    /// </summary>
    [Required]
    public IdentityApplicationIntent Intent { get; set; } = IdentityApplicationIntent.Authenticate | IdentityApplicationIntent.Signup;
    [Required]
    public IdentityType IdentityType { get; set; }
    [Required]
    public ExternalVerificationType ExternalVerificationType { get; set; }
    
    public bool IsEnabled { get; set; } = true;
    
    /// <summary>
    /// The token and ticket settings are optional, and null means no value is stored for this
    /// application.
    /// </summary>
    public int? IdentityTokenValidity { get; set; }
    public int? IdentityTokenBytes { get; set; }
    public int? IdentityTicketValidity { get; set; }
    public int? IdentityTicketBytes { get; set; }
    public int? AccessTokenValidity { get; set; }
    
    [MaxLength(255)]
    public string? AllowedUrl { get; set; }
    [Required][MaxLength(255)]
    public string RedirectUri { get; set; } = null!;
    
    /// <summary>
    /// A link whose UniqueIdentifier does not parse as an int yields 0: identifiers "12" and "x"
    /// give 12 and 0.
    /// </summary>
    public IEnumerable<int> GestoCampaignsId => Links
        .Where(l => l.Reference == IdentityApplicationLinkReference.GestoCampaignId)
        .Select(l => int.TryParse(l.UniqueIdentifier, out var i) ? i : 0);
    public IEnumerable<int> OrdersId => Links
        .Where(l => l.Reference == IdentityApplicationLinkReference.OrderId)
        .Select(l => int.TryParse(l.UniqueIdentifier, out var i) ? i : 0);

    public ICollection<IdentityApplicationLink> Links { get; set; } = new HashSet<IdentityApplicationLink>();
    public ICollection<IdentityApplicationUrl> Urls { get; set; } = new HashSet<IdentityApplicationUrl>();
    public ICollection<IdentityUser> Users { get; set; } = new HashSet<IdentityUser>();
}
