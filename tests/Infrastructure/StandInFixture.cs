using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Backend.Tests.Infrastructure;

/// <summary>
/// The Brinebex Identity stand-in, started once for all the tests that need it.
/// </summary>
public sealed class StandInFixture : IAsyncLifetime
{
    public const string PortalId = "3f2b8c1e-6a4d-4f1e-9b7a-2c5d8e9f0a11";
    public const string TaxOfficeId = "7c9d0e1f-2a3b-4c5d-8e6f-9a0b1c2d3e44";
    public const string MarioId = "5e6f7a8b-9c0d-4e1f-a2b3-c4d5e6f7a8b9";

    private ServiceProcess? _service;

    public string Url => _service!.Url;

    public async Task InitializeAsync() => _service = await ServiceProcess.StartAsync("stubs/BrinebexIdentity", "BrinebexIdentity");

    public async Task DisposeAsync() => await _service!.DisposeAsync();

    /// <summary>
    /// Signs in through the stand-in's token endpoint and gives the access token.
    /// </summary>
    public async Task<string> GetTokenAsync(string applicationId = PortalId, string username = "mario.rossi", string password = "password-mario")
    {
        using HttpClient client = new();
        using HttpRequestMessage request = new(HttpMethod.Post, Url + "/v1/auth/token")
        {
            Content = JsonContent.Create(new { username, password }),
            Headers = { { "X-Brinebex-ApplicationId", applicationId } }
        };
        using HttpResponseMessage response = await client.SendAsync(request);
        response.EnsureSuccessStatusCode();
        using JsonDocument body = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        return body.RootElement.GetProperty("accessToken").GetProperty("token").GetString()!;
    }
}

[CollectionDefinition(Name)]
public class StandInCollection : ICollectionFixture<StandInFixture>
{
    public const string Name = "Identity stand-in";
}
