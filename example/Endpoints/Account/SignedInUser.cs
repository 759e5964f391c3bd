using Aldavo.Brinebex.Identity.Model.Enums;
using Aldavo.Labs.AspNetCore.ApiDocs.Attributes;

namespace Example.Endpoints.Account;

/// <summary>
/// The signed-in user and the application they signed in to.
/// </summary>
[ApiResponseDto]
public class SignedInUser
{
    public Guid Id { get; set; }
    public string Username { get; set; } = string.Empty;
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public Gender Gender { get; set; }
    /// <summary>
    /// Set only when the application signs users in by fiscal code.
    /// </summary>
    public string? FiscalCode { get; set; }
    /// <summary>
    /// Set only when the application signs users in by tax code.
    /// </summary>
    public string? TaxCode { get; set; }
    public Guid ApplicationId { get; set; }
    public string ApplicationName { get; set; } = string.Empty;
    public IdentityProvider IdentityProvider { get; set; }
    public IEnumerable<int> GestoCampaignsId { get; set; } = Array.Empty<int>();
    public IEnumerable<int> OrdersId { get; set; } = Array.Empty<int>();
}
