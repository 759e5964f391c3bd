/*
 * Builds a real web application whose identity client is configured from a JSON file written into
 * a temporary Config folder, then drives that client against the URL the shared back-end fixture
 * exposes. The class fixture can only get that URL once a test-class constructor passes it in, so
 * the first Start call builds the app and later calls return early. A delegating handler records
 * each outgoing request into a shared list. The last test reads that list to check the configured
 * URL, user agent and headers.
 */
using Aldavo.Brinebex.Identity.Client;
using Aldavo.Brinebex.Identity.JwtBearer;
using Aldavo.Brinebex.Identity.Model.Dto.Response.Auth;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Brinebex.Identity.Model.Enums;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder;
using Backend.Tests.Infrastructure;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// An application that registers the authentication scheme, and with it the identity client, with its
/// "BrinebexIdentity" settings in its Config folder pointing at the stand-in.
/// </summary>
public sealed class IdentityClientApplication : IAsyncLifetime
{
    /// <summary>
    /// Filled by the recording handler from request threads, so readers lock the list as the
    /// handler does.
    /// </summary>
    public readonly List<HttpRequestMessage> SentRequests = new();
    /// <summary>
    /// A fresh temporary folder per fixture instance; it is both content root and configuration
    /// root, and DisposeAsync deletes it recursively.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("identity-client").FullName;
    private WebApplication? _app;

    /// <summary>
    /// Both properties resolve from the built app, so reading them before Start has run throws.
    /// </summary>
    public BrinebexIdentityClient Client => _app!.Services.GetRequiredService<BrinebexIdentityClient>();

    public IMemoryCache Cache => _app!.Services.GetRequiredService<IMemoryCache>();

    /// <summary>
    /// Nothing to do here, because the host is only known when Start is called.
    /// </summary>
    public Task InitializeAsync() => Task.CompletedTask;

    public void Start(string host)
    {
        // Every test-class instance calls Start, but only the first builds the app, so all tests
        // share one client, one cache and one request list.
        if (_app is not null)
            return;

        Directory.CreateDirectory(Path.Combine(_root, "Config"));
        // The host is pasted into the JSON text as it is, so it must contain no quote characters;
        // the section name matches the one the settings are read from.
        File.WriteAllText(Path.Combine(_root, "Config", "BrinebexIdentity.json"),
            "{ \"BrinebexIdentity\": { \"Host\": \"" + host + "\", \"UserAgent\": \"BackendTests/1.0\", \"Headers\": { \"X-Caller\": \"tests\" } } }");

        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = _root });
        builder.BuildConfiguration(options => options.Root = _root);
        // Registering the scheme is what brings in the identity client and the memory cache that
        // the tests resolve.
        builder.Services.AddAuthentication().AddBrinebexIdentityJwtBearer();
        // Puts the recording handler into the client's pipeline; it passes each request on
        // unchanged after recording it.
        builder.Services.AddHttpClient<BrinebexIdentityClient>().AddHttpMessageHandler(() => new RecordingHandler(SentRequests));
        _app = builder.Build();
    }

    public async Task DisposeAsync()
    {
        if (_app is not null)
            await _app.DisposeAsync();
        // The folder exists from construction, so it is deleted even when Start never ran.
        Directory.Delete(_root, true);
    }

    private sealed class RecordingHandler(List<HttpRequestMessage> requests) : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            lock (requests) requests.Add(request);
            return base.SendAsync(request, cancellationToken);
        }
    }
}

[Collection(BackEndCollection.Name)]
public class BrinebexIdentityClientTests : IClassFixture<IdentityClientApplication>
{
    private readonly BackEndFixture _standIn;
    private readonly IdentityClientApplication _application;

    public BrinebexIdentityClientTests(BackEndFixture standIn, IdentityClientApplication application)
    {
        _standIn = standIn;
        _application = application;
        application.Start(standIn.StandInUrl);
    }

    [Fact]
    public async Task ATokenFromTheServiceValidatesIntoItsUserAndApplication()
    {
        string token = await _standIn.GetTokenAsync();

        ValidatedAccessTokenBaseDto? validated = await _application.Client.ValidateTokenAsync(token);

        Assert.NotNull(validated);
        Assert.Equal(("mario.rossi", "mario.rossi@portal.example"), (validated.User.Username, validated.User.Email));
        Assert.Equal((Guid.Parse(BackEndFixture.PortalId), "Customer Portal"), (validated.Application.Id, validated.Application.Name));
    }

    [Fact]
    public async Task ARefusedTokenGivesNull()
    {
        string token = await _standIn.GetTokenAsync();

        // Replacing the last two characters alters the signature part of the token; both the
        // tampered token and the malformed one come back as null rather than throwing.
        Assert.Null(await _application.Client.ValidateTokenAsync(token[..^2] + "xx"));
        Assert.Null(await _application.Client.ValidateTokenAsync("not-a-jwt"));
    }

    [Fact]
    public async Task ApplicationsAreReadWithTheirUrlsAndLinks()
    {
        // A random id is unknown to the service, which gives null instead of an exception.
        Assert.Null(await _application.Client.GetApplicationAsync(Guid.NewGuid()));

        IdentityApplicationBaseDto? portal = await _application.Client.GetApplicationAsync(Guid.Parse(BackEndFixture.PortalId));

        Assert.NotNull(portal);
        Assert.Equal(new[] { 1201, 1202 }, portal.GestoCampaignsId);
        Assert.Equal(new[] { 88 }, portal.OrdersId);
        Assert.Equal(new[] { "privacy", "terms" }, portal.Urls.Select(u => u.Slug));
        Assert.Equal(IdentityApplicationUrlVisibility.SignupForm, portal.Urls.First().Visibility);
        Assert.Equal(IdentityProvider.Email, portal.IdentityProvider);
    }

    [Fact]
    public void TheSchemeLeavesTheApplicationsMemoryCacheWithoutASizeLimit()
    {
        // MemoryCache throws on a Set without a size when a SizeLimit is configured, so a plain
        // Set succeeding shows the scheme left the limit unset.
        _application.Cache.Set("entry-without-size", 1);

        Assert.Equal(1, _application.Cache.Get<int>("entry-without-size"));
    }

    [Fact]
    public async Task RequestsCarryTheSettingsUserAgentAndHeaders()
    {
        await _application.Client.GetApplicationAsync(Guid.Parse(BackEndFixture.TaxOfficeId));

        HttpRequestMessage sent;
        // Tests in one class run one after another, so the last recorded request is the one just
        // sent.
        lock (_application.SentRequests) sent = _application.SentRequests.Last();
        // The request URL is the configured host followed by /v1/applications/ and the id.
        Assert.Equal($"{_standIn.StandInUrl}/v1/applications/{BackEndFixture.TaxOfficeId}", sent.RequestUri!.ToString());
        Assert.Equal("BackendTests/1.0", sent.Headers.UserAgent.ToString());
        Assert.Equal(new[] { "tests" }, sent.Headers.GetValues("X-Caller"));
        Assert.Contains("application/json", sent.Headers.Accept.Select(a => a.MediaType));
    }
}
