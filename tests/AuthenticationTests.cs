/*
 * Integration tests of the example back end's Brinebex Identity authentication, built on the
 * shared BackEndFixture. The fixture gets tokens and sends requests to the example. GetAsync adds
 * the X-Brinebex-ApplicationId header only when one is given. JsonAsync asserts 200 before
 * parsing, so a refused request fails at that point instead of on a missing property.
 */
using System.Net;
using System.Text.Json;
using Backend.Tests.Infrastructure;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// The Brinebex Identity scheme of the example back end, with tokens from the stand-in.
/// </summary>
[Collection(BackEndCollection.Name)]
public class AuthenticationTests
{
    private readonly BackEndFixture _backEnd;

    public AuthenticationTests(BackEndFixture backEnd) => _backEnd = backEnd;

    private Task<HttpResponseMessage> GetAsync(string path, string? token = null, string? applicationHeader = null)
        => _backEnd.GetFromExampleAsync(path, token, applicationHeader is null ? Array.Empty<(string, string)>() : new[] { ("X-Brinebex-ApplicationId", applicationHeader) });

    private static async Task<JsonElement> JsonAsync(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    [Fact]
    public async Task ATokenFromTheServiceOpensTheProtectedEndpoint()
    {
        // Called without arguments; the asserts below expect this to be the token of mario.rossi
        // in Customer Portal.
        string token = await _backEnd.GetTokenAsync();

        JsonElement user = await JsonAsync(await GetAsync("/api/v1/signed-in-user", token));

        Assert.Equal(("mario.rossi", "mario.rossi@portal.example"), (user.GetProperty("username").GetString(), user.GetProperty("email").GetString()));
        Assert.Equal(("Customer Portal", "Email"), (user.GetProperty("applicationName").GetString(), user.GetProperty("identityProvider").GetString()));
        // Comparing the raw JSON checks the order and the count of the ids at once.
        Assert.Equal("[1201,1202]", user.GetProperty("gestoCampaignsId").GetRawText());
        Assert.Equal("[88]", user.GetProperty("ordersId").GetRawText());
        // Customer Portal signs in by Email. GetProperty would throw if fiscalCode were missing,
        // so this checks that the property is present and null.
        Assert.Equal(JsonValueKind.Null, user.GetProperty("fiscalCode").ValueKind);

        // The validation is cached, so the same token opens it again.
        Assert.Equal(HttpStatusCode.OK, (await GetAsync("/api/v1/signed-in-user", token)).StatusCode);
    }

    [Fact]
    public async Task RequestsWithoutAValidTokenAreRefused()
    {
        string token = await _backEnd.GetTokenAsync();

        Assert.Equal(HttpStatusCode.Unauthorized, (await GetAsync("/api/v1/signed-in-user")).StatusCode);
        // Replacing the last three characters changes the signature at the end of the JWT, so
        // validation fails.
        Assert.Equal(HttpStatusCode.Unauthorized, (await GetAsync("/api/v1/signed-in-user", token[..^3] + "abc")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await GetAsync("/api/v1/signed-in-user", "not-a-jwt")).StatusCode);
    }

    [Fact]
    public async Task TheFiscalCodeIsGivenOnlyByFiscalCodeApplications()
    {
        // A token of the Tax Office user. Its fiscal code is asserted to be set, while its tax
        // code and email are asserted to be null.
        string token = await _backEnd.GetTokenAsync(BackEndFixture.TaxOfficeId, "RSRLWX43Y41X667P", "password-fiscal");

        JsonElement user = await JsonAsync(await GetAsync("/api/v1/signed-in-user", token));

        Assert.Equal("RSRLWX43Y41X667P", user.GetProperty("fiscalCode").GetString());
        Assert.Equal(JsonValueKind.Null, user.GetProperty("taxCode").ValueKind);
        Assert.Equal(JsonValueKind.Null, user.GetProperty("email").ValueKind);
    }

    [Fact]
    public async Task TheApplicationComesFromTheTokenTheHeaderOrTheQuery()
    {
        string token = await _backEnd.GetTokenAsync(BackEndFixture.TaxOfficeId, "RSRLWX43Y41X667P", "password-fiscal");

        // The application comes from the token's claim here. The next two requests send no token
        // and name the application by header or by query instead.
        JsonElement fromToken = await JsonAsync(await GetAsync("/api/v1/applications/current", token));
        JsonElement fromHeader = await JsonAsync(await GetAsync("/api/v1/applications/current", applicationHeader: BackEndFixture.PortalId));
        JsonElement fromQuery = await JsonAsync(await GetAsync($"/api/v1/applications/current?application={BackEndFixture.TaxOfficeId}"));

        Assert.Equal("Tax Office", fromToken.GetProperty("name").GetString());
        Assert.Equal("Customer Portal", fromHeader.GetProperty("name").GetString());
        // Reading urls[0] assumes Customer Portal has at least one URL and that the first one has
        // the slug privacy.
        Assert.Equal("privacy", fromHeader.GetProperty("urls")[0].GetProperty("slug").GetString());
        Assert.Equal("Tax Office", fromQuery.GetProperty("name").GetString());
        // An unknown application id makes CurrentApplication throw NotFoundException, which
        // reaches the client as 404.
        Assert.Equal(HttpStatusCode.NotFound, (await GetAsync($"/api/v1/applications/current?application={Guid.NewGuid()}")).StatusCode);
    }
}
