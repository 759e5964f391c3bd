/*
 * Tests of how ApiClient builds requests and reads responses, run against a local echo server.
 * InitializeAsync starts the server on a free loopback port. It then resolves EchoClient through
 * AddApiClient, with settings that point at that server. The echo route takes the status code from
 * the path. It answers with the method, path, raw query, three headers and body it received, so
 * each test checks what the client really sent.
 */
using System.Net;
using Aldavo.Labs.Abstractions.ApiClient;
using Aldavo.Labs.Abstractions.ApiClient.Configuration;
using Aldavo.Labs.Services.Serializer.JsonSerializer;
using Backend.Tests.Infrastructure;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests;

public class EchoSettings : IApiClientSettings
{
    public string Host { get; set; } = string.Empty;
    public string UserAgent { get; set; } = string.Empty;
    public Dictionary<string, string> Headers { get; set; } = new();
}

public class EchoClient(EchoSettings options, HttpClient httpClient, IJsonSerializer jsonSerializer)
    : ApiClient<EchoSettings>(options, httpClient, jsonSerializer)
{
    /// <summary>
    /// Exposes the protected Request builder so the tests can choose any method and path.
    /// </summary>
    public ApiRequest Call(HttpMethod method, string endpoint) => Request(method, endpoint);
}

public record Echo(string Method, string Path, string Query, string? UserAgent, string? Caller, string? Custom, string Body);

public class ApiClientTests : IAsyncLifetime
{
    private WebApplication? _server;
    private EchoClient? _client;

    public async Task InitializeAsync()
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{ServiceProcess.FreePort()}");
        _server = builder.Build();
        _server.Map("/echo/{status:int}", async (HttpContext context, int status) =>
        {
            context.Response.StatusCode = status;
            HttpRequest request = context.Request;
            return new Echo(request.Method, request.Path, request.QueryString.Value ?? "", request.Headers.UserAgent, request.Headers["X-Caller"],
                request.Headers["X-Custom"], await new StreamReader(request.Body).ReadToEndAsync());
        });
        await _server.StartAsync();

        ServiceCollection services = new();
        // The settings add an X-Caller header, and the first test checks that it arrives.
        services.AddSingleton(new EchoSettings { Host = _server.Urls.Single(), Headers = { ["X-Caller"] = "settings" } });
        services.AddJsonSerializer();
        services.AddApiClient<EchoClient, EchoSettings>();
        _client = services.BuildServiceProvider().GetRequiredService<EchoClient>();
    }

    public async Task DisposeAsync() => await _server!.DisposeAsync();

    [Fact]
    public async Task SendsQueryHeadersAndBodyAndReadsTheJsonAnswer()
    {
        ApiResponse response = await _client!.Call(HttpMethod.Post, "echo/200")
            .AddQuery("page", 2)
            .AddQuery<string>("tag", new string?[] { "a", null, "b" })
            .AddQuery<string>("empty", (string?)null)
            .AddQuery("q", "a&b = c")
            .AddQuery("at", dateTime: new DateTime(2024, 5, 1, 10, 0, 7, 250, DateTimeKind.Utc))
            .AddHeader("X-Custom", "first")
            .AddHeader("X-Custom", "second")
            .Content(new { DisplayName = "x" })
            .SendAsync();

        Echo echo = await response.ReadAsJsonAsync<Echo>();
        Assert.True(response.IsSuccess);
        // In the expected query, the null tag item and the null "empty" value are dropped, and tag
        // repeats once per item. q is percent-encoded, with %20 for spaces. The UTC date is
        // written in ISO 8601 with milliseconds and Z.
        Assert.Equal(("POST", "/echo/200", "?page=2&tag=a&tag=b&q=a%26b%20%3D%20c&at=2024-05-01T10%3A00%3A07.250Z"),
            (echo.Method, echo.Path, echo.Query));
        // No UserAgent was set in the settings, so DefaultUserAgent is expected. Adding X-Custom
        // twice leaves only "second".
        Assert.Equal((ApiClient<EchoSettings>.DefaultUserAgent, "settings", "second"), (echo.UserAgent, echo.Caller, echo.Custom));
        Assert.Equal("{\"displayName\":\"x\"}", echo.Body);
    }

    [Fact]
    public async Task ErrorStatusesAreReportedAndCanThrow()
    {
        // Removing a header that was never added is accepted, and so is a null content; the DELETE
        // goes out with an empty body.
        ApiResponse response = await _client!.Call(HttpMethod.Delete, "echo/404").RemoveHeader("X-None").Content(null).SendAsync();

        Assert.True(response.IsError);
        // The 404 answer still carries the echo JSON, so it can be read despite the error status.
        Assert.Equal("", (await response.ReadAsJsonAsync<Echo>()).Body);
        HttpRequestException thrown = Assert.Throws<HttpRequestException>(() => response.EnsureSuccessStatusCode());
        Assert.Equal(HttpStatusCode.NotFound, thrown.StatusCode);
    }
}
