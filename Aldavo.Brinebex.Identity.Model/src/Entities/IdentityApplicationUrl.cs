/*
 * URL entity belonging to one application through ApplicationId, with a type, visibility, display
 * name, slug and the stored Value. A new instance gets a fresh Guid, Visibility None, and creation
 * and update times set to the current UTC time.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Aldavo.Brinebex.Identity.Model.Enums;

namespace Aldavo.Brinebex.Identity.Model.Entities;

[Table("Applications.Urls")]
public class IdentityApplicationUrl {
    [Key][Required]
    public Guid Id { get; set; } = Guid.NewGuid();
    [Required]
    public Guid ApplicationId { get; set; }

    [Required]
    public IdentityApplicationUrlType Type { get; set; }
    [Required]
    public IdentityApplicationUrlVisibility Visibility { get; set; } = IdentityApplicationUrlVisibility.None;
    
    [Required]
    public string Name { get; set; } = null!;
    [Required]
    public string Slug { get; set; } = null!;
    [Required]
    public string Value { get; set; } = null!;
    
    public bool AcceptanceRequired { get; set; }
    
    [Required]
    public int SortOrder { get; set; }
    
    [Required]
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Both timestamps take the same construction moment, and nothing here changes UpdatedAt on
    /// later edits.
    /// </summary>
    [Required]
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    
    public IdentityApplication Application { get; set; } = null!;
}
