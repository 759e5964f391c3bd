/*
 * Typed string identifier attached to an application; IdentityApplication filters these by
 * Reference and parses the campaign and order kinds into ints.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Aldavo.Brinebex.Identity.Model.Enums;

namespace Aldavo.Brinebex.Identity.Model.Entities;

[Table("Applications.Links")]
public class IdentityApplicationLink {
    [Required]
    public Guid ApplicationId { get; set; }

    [Required]
    public IdentityApplicationLinkReference Reference { get; set; }
    [Required]
    public string UniqueIdentifier { get; set; } = null!;
    
    public IdentityApplication Application { get; set; } = null!;
}
