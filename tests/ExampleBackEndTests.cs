/*
 * Runs the example back end as a separate process through the shared fixture and checks it over
 * HTTP. The checks cover versioned routes named after namespaces, the OpenAPI document with its
 * vendor extensions, problem-details errors, CORS, security headers and console logging. Most
 * tests reuse one example process from the fixture. The last test starts its own process with
 * overridden environment settings and disposes it when done. Ids such as the portal application
 * come from BackEndFixture constants shared by the requests and the assertions.
 */
using System.Net;
using System.Text.Json;
using Backend.Tests.Infrastructure;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// The example back end as its README starts it, with the identity stand-in.
/// </summary>
[Collection(BackEndCollection.Name)]
public class ExampleBackEndTests
{
    private readonly BackEndFixture _backEnd;

    public ExampleBackEndTests(BackEndFixture backEnd) => _backEnd = backEnd;

    /// <summary>
    /// Sends a GET to the fixture's running example; the path already carries the api prefix and
    /// version.
    /// </summary>
    private Task<HttpResponseMessage> SendAsync(string path) => _backEnd.GetFromExampleAsync(path);

    /// <summary>
    /// Returns the root element of the parsed body for property checks.
    /// </summary>
    private static async Task<JsonElement> JsonAsync(HttpResponseMessage response)
        => JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

    [Fact]
    public async Task RoutesAreVersionedAndNamedAfterTheNamespace()
    {
        HttpResponseMessage current = await SendAsync($"/api/v1/applications/current?application={BackEndFixture.PortalId}");

        Assert.Equal(HttpStatusCode.OK, current.StatusCode);
        // The version header lists only 1.0, matching the v1 prefix.
        Assert.Equal("1.0", current.Headers.GetValues("api-supported-versions").Single());
        // Me sits in Example.Endpoints.Account, under [Namespace("SignedInUser")].
        Assert.Equal(HttpStatusCode.Unauthorized, (await SendAsync("/api/v1/signed-in-user")).StatusCode);
        // Account, the namespace's own name, is not a route, because the attribute renames it.
        Assert.Equal(HttpStatusCode.NotFound, (await SendAsync("/api/v1/account")).StatusCode);
        // An unsupported v2 prefix is answered with 400, not 404.
        Assert.Equal(HttpStatusCode.BadRequest, (await SendAsync($"/api/v2/applications/current?application={BackEndFixture.PortalId}")).StatusCode);
    }

    [Fact]
    public async Task TheDocsDescribeEveryEndpoint()
    {
        JsonElement document = await JsonAsync(await SendAsync("/api/docs/v1/openapi.json"));
        JsonElement paths = document.GetProperty("paths");

        // Sorted ordinally before comparing, so the document's own path order does not matter.
        Assert.Equal(new[] { "/api/v1/applications/current", "/api/v1/applications/{id}", "/api/v1/notifications", "/api/v1/signed-in-user" },
            paths.EnumerateObject().Select(p => p.Name).Order(StringComparer.Ordinal));
        // Spaces and newlines are removed so the raw JSON compares regardless of how it is
        // formatted.
        Assert.Equal("[{\"name\":\"Account\",\"tags\":[\"Profile\"]},{\"name\":\"Identity\",\"tags\":[\"Applications\"]},{\"name\":\"Notifications\",\"tags\":[\"Messages\"]}]",
            document.GetProperty("x-tagGroups").GetRawText().Replace(" ", "").Replace("\n", ""));

        Assert.Equal("[\"/hubs/notifications\"]", document.GetProperty("x-hubs").GetRawText().Replace(" ", "").Replace("\n", ""));

        JsonElement me = paths.GetProperty("/api/v1/signed-in-user").GetProperty("get");
        Assert.Equal("Signed-in user", me.GetProperty("summary").GetString());
        // The signed-in user endpoint documents a 401 and requires the BrinebexBearer scheme,
        // which is declared with the apiKey type.
        Assert.True(me.GetProperty("responses").TryGetProperty("401", out _));
        Assert.True(me.GetProperty("security")[0].TryGetProperty("BrinebexBearer", out _));
        Assert.Equal("apiKey", document.GetProperty("components").GetProperty("securitySchemes").GetProperty("BrinebexBearer").GetProperty("type").GetString());

        // The 404 comes from the <exception> doc of one endpoint and from [ApiDocsError] on the other.
        foreach (string anonymous in new[] { "/api/v1/applications/current", "/api/v1/applications/{id}" })
        {
            JsonElement responses = paths.GetProperty(anonymous).GetProperty("get").GetProperty("responses");
            // Exactly 200 and 404, in that order, for each anonymous endpoint.
            Assert.Equal(new[] { "200", "404" }, responses.EnumerateObject().Select(r => r.Name));
            Assert.Equal("The application with its URLs, campaigns and orders", responses.GetProperty("200").GetProperty("description").GetString());
        }

        JsonElement schemas = document.GetProperty("components").GetProperty("schemas");
        JsonElement signedInUser = schemas.GetProperty("SignedInUser");
        // x-api-response-dto marks the response DTO, x-element-namespace gives its namespace, and
        // the identityProvider property names its enum and is not flags.
        Assert.True(signedInUser.GetProperty("x-api-response-dto").GetBoolean());
        Assert.Equal("Endpoints.Account", signedInUser.GetProperty("x-element-namespace").GetString());
        JsonElement provider = signedInUser.GetProperty("properties").GetProperty("identityProvider");
        Assert.Equal(("IdentityProvider", false), (provider.GetProperty("x-element-name").GetString(), provider.GetProperty("x-enum-as-flags").GetBoolean()));
        Assert.Contains("FiscalCode", schemas.GetProperty("IdentityProvider").GetProperty("enum").EnumerateArray().Select(e => e.GetString()));
        JsonElement visibility = schemas.GetProperty("IdentityApplicationUrlVisibility");
        // The flags enum is described with the array type and x-enum-as-flags set to true.
        Assert.Equal("array", visibility.GetProperty("type").GetString());
        Assert.True(visibility.GetProperty("x-enum-as-flags").GetBoolean());
        // The exception schema carries its status code as the default of statusCode.
        Assert.Equal(404, schemas.GetProperty("NotFoundException").GetProperty("properties").GetProperty("statusCode").GetProperty("default").GetInt32());

        HttpResponseMessage page = await SendAsync("/api/docs/v1/index.html");
        Assert.Equal("text/html", page.Content.Headers.ContentType!.MediaType);
        // The docs page is served as HTML with the versioned title.
        Assert.Contains("Example back end V1 Docs", await page.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task DomainExceptionsBecomeProblemDetails()
    {
        // A random id is unknown, so the not-found exception becomes a problem document.
        HttpResponseMessage response = await SendAsync($"/api/v1/applications/{Guid.NewGuid()}");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Equal("application/problem+json", response.Content.Headers.ContentType!.MediaType);
        JsonElement problem = await JsonAsync(response);
        Assert.Equal(("Not Found", 404), (problem.GetProperty("title").GetString(), problem.GetProperty("status").GetInt32()));
        Assert.Equal("The requested resource was not found.", problem.GetProperty("detail").GetString());
        Assert.StartsWith("/api/v1/applications/", problem.GetProperty("instance").GetString());
        // Without the application query the current application is not found either.
        Assert.Equal(HttpStatusCode.NotFound, (await SendAsync("/api/v1/applications/current")).StatusCode);
    }

    [Fact]
    public async Task CorsAllowsOnlyTheConfiguredOrigins()
    {
        // Preflights are built by hand so the Origin and Access-Control-Request headers can be
        // set.
        ServiceProcess example = await _backEnd.GetExampleAsync();
        using HttpClient client = new();

        async Task<HttpResponseMessage> PreflightAsync(string origin)
        {
            HttpRequestMessage request = new(HttpMethod.Options, example.Url + "/api/v1/signed-in-user");
            request.Headers.Add("Origin", origin);
            request.Headers.Add("Access-Control-Request-Method", "GET");
            request.Headers.Add("Access-Control-Request-Headers", "Authorization");
            return await client.SendAsync(request);
        }

        HttpResponseMessage allowed = await PreflightAsync("http://localhost:3000");
        // An allowed origin is echoed back exactly, together with credentials allowed.
        Assert.Equal("http://localhost:3000", allowed.Headers.GetValues("Access-Control-Allow-Origin").Single());
        Assert.Equal("true", allowed.Headers.GetValues("Access-Control-Allow-Credentials").Single());
        // Any other origin gets no Allow-Origin header, so a browser would not let the call
        // through.
        Assert.False((await PreflightAsync("http://evil.example")).Headers.Contains("Access-Control-Allow-Origin"));
    }

    [Fact]
    public async Task SecurityHeadersComeFromTheConfigFolder()
    {
        HttpResponseMessage response = await SendAsync($"/api/v1/applications/current?application={BackEndFixture.PortalId}");

        // Each header must appear with exactly one value.
        Assert.Equal("DENY", response.Headers.GetValues("X-Frame-Options").Single());
        Assert.Equal("nosniff", response.Headers.GetValues("X-Content-Type-Options").Single());
        Assert.Equal("no-referrer", response.Headers.GetValues("Referrer-Policy").Single());
        Assert.Equal("1; mode=block", response.Headers.GetValues("X-XSS-Protection").Single());
        // SameSite is set on cookies by the cookie policy, not sent as a header of its own.
        Assert.False(response.Headers.Contains("SameSite"));
    }

    [Fact]
    public async Task TheLogGoesToTheConsoleInDevelopment()
    {
        ServiceProcess example = await _backEnd.GetExampleAsync();

        // A timestamped INF line announcing the process's own URL shows the log goes to that
        // process's console output.
        Assert.Matches(@"\[\d\d:\d\d:\d\d INF\] Now listening on: " + example.Url, example.Output);
    }

    [Fact]
    public async Task DisabledSecurityHeadersAndUnhandledErrors()
    {
        // Environment variables with double underscores map to nested keys, so these override
        // SecurityHeaders:Enable and BrinebexIdentity:Host. The host points at a port from
        // FreePort, so the identity client's calls cannot connect. await using stops this extra
        // process when the test ends.
        await using ServiceProcess example = await _backEnd.StartExampleAsync(
            ("SecurityHeaders__Enable", "false"),
            ("BrinebexIdentity__Host", $"http://127.0.0.1:{ServiceProcess.FreePort()}"));
        using HttpClient client = new();

        // The identity service cannot be reached: the client's error becomes a 500 problem.
        HttpResponseMessage response = await client.GetAsync($"{example.Url}/api/v1/applications/{BackEndFixture.PortalId}");

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("application/problem+json", response.Content.Headers.ContentType!.MediaType);
        JsonElement problem = await JsonAsync(response);
        Assert.Equal(("Internal Server Error", 500), (problem.GetProperty("title").GetString(), problem.GetProperty("status").GetInt32()));
        // The client's own error message stays in the log.
        Assert.Equal("An unexpected error occurred while processing the request.", problem.GetProperty("detail").GetString());
        // With security headers disabled, X-Frame-Options is absent even on the error response.
        Assert.False(response.Headers.Contains("X-Frame-Options"));
        // The unhandled exception is written to the process output.
        Assert.Contains("UnhandledException:", example.Output);
    }
}
