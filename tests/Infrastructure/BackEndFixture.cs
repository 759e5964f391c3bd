using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Backend.Tests.Infrastructure;

/// <summary>
/// The Brinebex Identity stand-in, started once for all the tests that need it, and the example back
/// end pointed at it, started on first use.
/// </summary>
public sealed class BackEndFixture : IAsyncLifetime
{
    public const string PortalId = "3f2b8c1e-6a4d-4f1e-9b7a-2c5d8e9f0a11";
    public const string TaxOfficeId = "7c9d0e1f-2a3b-4c5d-8e6f-9a0b1c2d3e44";

    private ServiceProcess? _standIn;
    private ServiceProcess? _example;

    public string StandInUrl => _standIn!.Url;

    public async Task InitializeAsync() => _standIn = await ServiceProcess.StartAsync("stubs/BrinebexIdentity", "BrinebexIdentity");

    public async Task DisposeAsync()
    {
        if (_example is not null)
            await _example.DisposeAsync();
        await _standIn!.DisposeAsync();
    }

    /// <summary>
    /// The example back end, with the identity client pointed at the stand-in.
    /// </summary>
    public async Task<ServiceProcess> GetExampleAsync() => _example ??= await StartExampleAsync();

    /// <summary>
    /// Another instance of the example back end; the environment variables override its settings.
    /// </summary>
    public Task<ServiceProcess> StartExampleAsync(params (string Key, string Value)[] settings)
    {
        Dictionary<string, string?> environment = new() { ["BrinebexIdentity__Host"] = StandInUrl };
        foreach ((string key, string value) in settings)
            environment[key] = value;
        return ServiceProcess.StartAsync("example", "Example", environment);
    }

    /// <summary>
    /// A GET request to the example back end, with a bearer token and headers when given.
    /// </summary>
    public async Task<HttpResponseMessage> GetFromExampleAsync(string path, string? token = null, params (string Name, string Value)[] headers)
    {
        ServiceProcess example = await GetExampleAsync();
        using HttpClient client = new();
        using HttpRequestMessage request = new(HttpMethod.Get, example.Url + path);
        if (token is not null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        foreach ((string name, string value) in headers)
            request.Headers.Add(name, value);
        return await client.SendAsync(request);
    }

    /// <summary>
    /// Signs in through the stand-in's token endpoint and gives the access token.
    /// </summary>
    public async Task<string> GetTokenAsync(string applicationId = PortalId, string username = "mario.rossi", string password = "password-mario")
    {
        using HttpClient client = new();
        using HttpRequestMessage request = new(HttpMethod.Post, StandInUrl + "/v1/auth/token")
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
public class BackEndCollection : ICollectionFixture<BackEndFixture>
{
    public const string Name = "Back end";
}
