/*
 * Checks the ASP.NET Core helpers for GUID lookups, typed session data, group counts, form files,
 * service scopes, environment names and CORS policies. It uses in-memory framework objects, a
 * DefaultHttpContext, a DistributedSession over a memory cache and a bare ApplicationBuilder, so
 * no server is started.
 */
using System.Text;
using Aldavo.Labs.AspNetCore;
using Aldavo.Labs.AspNetCore.Abstractions;
using Aldavo.Labs.AspNetCore.Cors;
using Aldavo.Labs.AspNetCore.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// A record, so the session round trip is compared by value rather than by reference.
/// </summary>
public record Basket(string Owner, int Items);

public class RequestHelpersTests
{
    private static readonly Guid Id = Guid.Parse("5e6f7a8b-9c0d-4e1f-a2b3-c4d5e6f7a8b9");

    [Fact]
    public void GuidsAreReadFromHeadersAndQueries()
    {
        DefaultHttpContext context = new();
        context.Request.Headers["X-Id"] = Id.ToString();
        // Two values under one header make GetAsGuid return null, so only a single value is read.
        context.Request.Headers["X-Twice"] = new StringValues(new[] { Id.ToString(), Id.ToString() });
        context.Request.QueryString = new QueryString($"?id={Id}&bad=42");

        Assert.Equal(Id, context.Request.Headers.GetAsGuid("X-Id"));
        Assert.Null(context.Request.Headers.GetAsGuid("X-Twice"));
        Assert.Null(context.Request.Headers.GetAsGuid("X-Missing"));
        Assert.Equal(Id, context.Request.Query.GetAsGuid("id"));
        // "42" is not a GUID, so the query lookup gives null rather than throwing.
        Assert.Null(context.Request.Query.GetAsGuid("bad"));
        Assert.Null(context.Request.Query.GetAsGuid("missing"));
    }

    [Fact]
    public void SessionDataRoundTrips()
    {
        // Arguments are the session key, one-minute idle and I/O timeouts, a callback that always
        // allows the session, and true to mark the key as new.
        ISession session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())),
            "session", TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);

        session.SetGuid("user", Id);
        session.SetData("basket", new Basket("mario", 3));
        // Stored raw with SetString so that the typed readers meet text that isn't valid JSON.
        session.SetString("broken", "{not json");

        Assert.Equal(Id, session.GetGuid("user"));
        Assert.Equal(new Basket("mario", 3), session.GetData<Basket>("basket"));
        // The basket's JSON is not a GUID, so GetGuid returns null instead of failing.
        Assert.Null(session.GetGuid("basket"));
        Assert.Null(session.GetData<Basket>("broken"));
        // A missing key makes TryGetData report false.
        Assert.False(session.TryGetData("missing", out Basket? _));
    }

    [Fact]
    public void CollectionsFilesAndServicesHelpers()
    {
        var counted = new[] { "a", "bb", "cc", "d", "eee" }.CountByGroup(s => s.Length).ToList();
        // Lengths are 1, 2, 2, 1, 3, so the groups come out in first-seen order as (1,2), (2,2),
        // (3,1).
        Assert.Equal(new[] { (1, 2), (2, 2), (3, 1) }, counted.Select(c => (c.Group, c.Count)));

        // A form file over the five bytes of "hello", which encode to "aGVsbG8=".
        FormFile file = new(new MemoryStream(Encoding.UTF8.GetBytes("hello")), 0, 5, "file", "hello.txt");
        Assert.Equal("aGVsbG8=", file.ToBase64String());

        ServiceResolver resolver = new(new ServiceCollection().AddScoped<Basket>(_ => new Basket("scoped", 1)).BuildServiceProvider());
        using IServiceScope scope = resolver.CreateSandboxedScope();
        // The sandboxed scope still resolves scoped services from the wrapped provider.
        Assert.Equal("scoped", scope.ServiceProvider.GetRequiredService<Basket>().Owner);
        // RequestHelpersTests is never registered, so Resolve throws instead of returning null.
        Assert.Throws<InvalidOperationException>(() => resolver.Resolve<RequestHelpersTests>());
    }

    [Fact]
    public void TheEnvironmentIsReadFromTheProcessVariables()
    {
        string? before = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
        // Environment variables are process-wide, which is why the old value is put back in
        // finally. Lowercase "staging" is still recognised.
        Environment.SetEnvironmentVariable("DOTNET_ENVIRONMENT", "staging");
        try
        {
            Assert.True(AspNetCoreApp.IsStaging());
            Assert.False(AspNetCoreApp.IsProduction());
            Assert.False(AspNetCoreApp.IsDevelopment());
        }
        finally
        {
            Environment.SetEnvironmentVariable("DOTNET_ENVIRONMENT", before);
        }
    }

    [Fact]
    public void UsingAnUnknownCorsPolicyThrows()
    {
        ApplicationBuilder app = new(new ServiceCollection().BuildServiceProvider());

        // With no policies registered, UseCorsPolicy throws a plain Exception whose message quotes
        // the unknown name.
        Assert.Contains("Invalid PolicyName 'Unknown'", Assert.Throws<Exception>(() => app.UseCorsPolicy("Unknown")).Message);
    }
}
