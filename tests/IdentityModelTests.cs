/*
 * Checks the identity model's AutoMapper profile and the data-annotation rules on its request
 * types. Each test builds its own mapper from a new service collection, so no mapper state is
 * shared between tests. The mapping tests go from an entity to its DTO, and from base data onto an
 * existing entity. The validation tests run the standard Validator over every property and compare
 * the names of the members that failed.
 */
using System.ComponentModel.DataAnnotations;
using Aldavo.Brinebex.Identity.Model.Dto;
using Aldavo.Brinebex.Identity.Model.Dto.Request.Shared;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Brinebex.Identity.Model.Dto.Shared.Applications;
using Aldavo.Brinebex.Identity.Model.Entities;
using Aldavo.Brinebex.Identity.Model.Enums;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests;

public class IdentityModelTests
{
    /// <summary>
    /// Each call registers the profile in a fresh provider and resolves IMapper from it, so every
    /// test gets its own mapper.
    /// </summary>
    private static IMapper CreateMapper()
    {
        ServiceCollection services = new();
        services.AddBrinebexIdentityModelDtoMapper();
        return services.BuildServiceProvider().GetRequiredService<IMapper>();
    }

    /// <summary>
    /// Two links share the OrderId reference and one of them holds a non-numeric identifier, so the
    /// test can see how the mapping splits links by reference and treats text that doesn't parse.
    /// </summary>
    private static IdentityApplication CreateApplication() => new()
    {
        Name = "Portal",
        RedirectUri = "https://portal.example/callback",
        IdentityProvider = IdentityProvider.FiscalCode,
        Links =
        {
            new IdentityApplicationLink { Reference = IdentityApplicationLinkReference.GestoCampaignId, UniqueIdentifier = "7" },
            new IdentityApplicationLink { Reference = IdentityApplicationLinkReference.OrderId, UniqueIdentifier = "41" },
            new IdentityApplicationLink { Reference = IdentityApplicationLinkReference.OrderId, UniqueIdentifier = "not-a-number" },
        },
        Urls = { new IdentityApplicationUrl { Name = "Privacy", Slug = "privacy", Value = "https://portal.example/privacy", Type = IdentityApplicationUrlType.PrivacyPolicy } }
    };

    [Fact]
    public void MapsAnApplicationToItsDto()
    {
        IdentityApplication application = CreateApplication();

        IdentityApplicationBaseDto dto = CreateMapper().Map<IdentityApplicationBaseDto>(application);

        // CreateApplication never sets Id, so this only checks that whatever Id the entity starts
        // with reaches the DTO.
        Assert.Equal(application.Id, dto.Id);
        Assert.Equal("Portal", dto.Name);
        Assert.Equal(IdentityProvider.FiscalCode, dto.IdentityProvider);
        // Links are split by Reference into separate integer lists: the single GestoCampaignId
        // link gives [7].
        Assert.Equal(new[] { 7 }, dto.GestoCampaignsId);
        // The unparseable "not-a-number" becomes 0 rather than being dropped, and link order is
        // kept, so the result is [41, 0].
        Assert.Equal(new[] { 41, 0 }, dto.OrdersId);
        var url = Assert.Single(dto.Urls);
        Assert.Equal(("privacy", IdentityApplicationUrlType.PrivacyPolicy), (url.Slug, url.Type));
    }

    [Fact]
    public void MapsBaseDataBackOntoAnApplication()
    {
        IdentityApplicationBaseData data = new() { Name = "Renamed", RedirectUri = "https://renamed.example/", ColorScheme = IdentityApplicationColorScheme.Blue };
        IdentityApplication application = CreateApplication();

        // This overload writes onto the existing instance instead of creating a new one, so the
        // entity's links and URLs stay in place.
        CreateMapper().Map(data, application);

        Assert.Equal(("Renamed", IdentityApplicationColorScheme.Blue), (application.Name, application.ColorScheme));
        Assert.Equal("https://renamed.example/", application.RedirectUri);
    }

    private static List<string> Validate(object request)
    {
        List<ValidationResult> results = new();
        // Without validateAllProperties only [Required] is evaluated, and the length and URL rules
        // would go unchecked. The bool result is ignored because an empty name list already means
        // the request is valid.
        Validator.TryValidateObject(request, new ValidationContext(request), results, validateAllProperties: true);
        // Results are flattened to member names, so a result that covers several members adds each
        // name.
        return results.SelectMany(r => r.MemberNames).ToList();
    }

    [Fact]
    public void CredentialRequestsValidateTheirFields()
    {
        Assert.Empty(Validate(new UsernameAndPasswordCredentialRequest { Username = "mario", Password = "password1" }));
        // A five-character password fails while the nine-character "password1" passes, and only
        // the Password member is reported.
        Assert.Equal(new[] { "Password" }, Validate(new UsernameAndPasswordCredentialRequest { Username = "mario", Password = "short" }));
        Assert.Contains("Password", Validate(new PasswordCredentialRequest { Password = "" }));
        // A password of ten spaces is rejected just like an empty one.
        Assert.Contains("Password", Validate(new PasswordCredentialRequest { Password = "          " }));
        // "abc" (3 characters) and 33 'u's are both rejected while "mario" passes, so usernames
        // are bounded on both sides.
        Assert.Equal(new[] { "Username" }, Validate(new UsernameAndPasswordCredentialRequest { Username = "abc", Password = "password1" }));
        Assert.Contains("Username", Validate(new UsernameAndPasswordCredentialRequest { Username = new string('u', 33), Password = "password1" }));
    }

    [Fact]
    public void ApplicationDataRequiresANameAndValidUrls()
    {
        Assert.Empty(Validate(new IdentityApplicationBaseData { Name = "Portal", RedirectUri = "https://portal.example/" }));
        // A single-space name counts as missing, and the failures come out in property order:
        // Name, then RedirectUri.
        Assert.Equal(new[] { "Name", "RedirectUri" }, Validate(new IdentityApplicationBaseData { Name = " ", RedirectUri = "not a url" }));
    }
}
