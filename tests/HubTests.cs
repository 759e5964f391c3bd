/*
 * Exercises the example's notifications hub end to end. A SignalR client collects the texts pushed
 * on the notify method, and notifications are posted through the HTTP endpoint. The tests check
 * that group, except-connections and user targeting reach exactly the intended connections. Two
 * tests cover the proxy send extension and the refusal of bad backplane settings. A last test runs
 * only when REDIS_URL is set: it starts two example processes on the same Redis backplane and
 * sends through one to a client of the other.
 */
using System.Configuration;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Aldavo.Labs.AspNetCore.Hub;
using Aldavo.Labs.AspNetCore.Hub.Configurations;
using Aldavo.Labs.AspNetCore.Hub.Extensions;
using Backend.Tests.Infrastructure;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// Runs only where REDIS_URL names a Redis server (host:port), as .ci/run sets it.
/// </summary>
public sealed class RedisFactAttribute : FactAttribute
{
    /// <summary>
    /// Read once when the type loads; an empty or missing value marks every Redis test as skipped.
    /// </summary>
    public static readonly string? Url = Environment.GetEnvironmentVariable("REDIS_URL");

    public RedisFactAttribute()
    {
        if (string.IsNullOrEmpty(Url))
            Skip = "REDIS_URL is not set";
    }
}

/// <summary>
/// A client of the example's notifications hub, keeping the texts it receives on the "notify" method.
/// </summary>
public sealed class NotificationsClient : IAsyncDisposable
{
    private readonly HubConnection _connection;
    public readonly List<string> Texts = new();
    /// <summary>
    /// Released once per received message, so each NextAsync call consumes one arrival.
    /// </summary>
    private readonly SemaphoreSlim _received = new(0);

    private NotificationsClient(string url, string? token)
    {
        // A token, when given, is sent as the connection's access token; with null the connection
        // is anonymous.
        _connection = new HubConnectionBuilder()
            .WithUrl(url + "/hubs/notifications", options => options.AccessTokenProvider = () => Task.FromResult(token))
            .Build();
        _connection.On<JsonElement>("notify", message =>
        {
            // Runs on the connection's thread, hence the lock shared with readers of Texts.
            lock (Texts) Texts.Add(message.GetProperty("text").GetString()!);
            _received.Release();
        });
    }

    public string ConnectionId => _connection.ConnectionId!;

    public static async Task<NotificationsClient> ConnectAsync(string url, string? token = null, string? group = null)
    {
        NotificationsClient client = new(url, token);
        // The group is joined only after the connection is up, through the hub's JoinGroup method.
        await client._connection.StartAsync();
        if (group is not null)
            await client._connection.InvokeAsync("JoinGroup", group);
        return client;
    }

    public async Task<string> NextAsync()
    {
        // Waits up to ten seconds for one more message and fails the test otherwise. It returns
        // the latest text, so if two messages arrive before the call, the earlier one shows only
        // in Texts.
        Assert.True(await _received.WaitAsync(TimeSpan.FromSeconds(10)), "no message arrived");
        lock (Texts) return Texts.Last();
    }

    public async ValueTask DisposeAsync() => await _connection.DisposeAsync();
}

[Collection(BackEndCollection.Name)]
public class HubTests
{
    private readonly BackEndFixture _backEnd;

    public HubTests(BackEndFixture backEnd) => _backEnd = backEnd;

    private static async Task SendAsync(string url, object notification)
    {
        using HttpClient client = new();
        HttpResponseMessage response = await client.PostAsJsonAsync(url + "/api/v1/notifications", notification);
        // The endpoint answers 204 No Content on success.
        Assert.Equal(System.Net.HttpStatusCode.NoContent, response.StatusCode);
    }

    [Fact]
    public async Task AConnectedClientReceivesAMessageSentThroughTheEndpoint()
    {
        string url = (await _backEnd.GetExampleAsync()).Url;
        await using NotificationsClient client = await NotificationsClient.ConnectAsync(url);

        // With no group, users or exclusions, the notification goes to every connection.
        await SendAsync(url, new { method = "notify", text = "hello" });

        Assert.Equal("hello", await client.NextAsync());
    }

    [Fact]
    public async Task GroupAndExceptSendsReachOnlyTheirConnections()
    {
        string url = (await _backEnd.GetExampleAsync()).Url;
        await using NotificationsClient first = await NotificationsClient.ConnectAsync(url, group: "staff");
        await using NotificationsClient second = await NotificationsClient.ConnectAsync(url, group: "staff");
        await using NotificationsClient outsider = await NotificationsClient.ConnectAsync(url);

        await SendAsync(url, new { method = "notify", text = "to staff", group = "staff" });
        Assert.Equal("to staff", await first.NextAsync());
        Assert.Equal("to staff", await second.NextAsync());

        // The second connection is excluded by id within the group, so only the first receives it;
        // the outsider is not in the group.
        await SendAsync(url, new { method = "notify", text = "staff but second", group = "staff", exceptConnections = new[] { second.ConnectionId } });
        Assert.Equal("staff but second", await first.NextAsync());

        // Outside a group the exclusion applies to all connections, so the second and the outsider
        // receive and the first does not.
        await SendAsync(url, new { method = "notify", text = "all but first", exceptConnections = new[] { first.ConnectionId } });
        Assert.Equal("all but first", await second.NextAsync());
        Assert.Equal("all but first", await outsider.NextAsync());

        // The pause lets any wrongly delivered message arrive before the full lists are compared.
        await Task.Delay(300);
        Assert.Equal(new[] { "to staff", "staff but second" }, first.Texts);
        Assert.Equal(new[] { "to staff", "all but first" }, second.Texts);
        Assert.Equal(new[] { "all but first" }, outsider.Texts);
    }

    [Fact]
    public async Task UserSendsReachTheSignedInUsersConnections()
    {
        string url = (await _backEnd.GetExampleAsync()).Url;
        // Two connections signed in with different users' tokens, and one without a token.
        await using NotificationsClient mario = await NotificationsClient.ConnectAsync(url, await _backEnd.GetTokenAsync());
        await using NotificationsClient giulia = await NotificationsClient.ConnectAsync(url, await _backEnd.GetTokenAsync(username: "giulia.bianchi", password: "password-giulia"));
        await using NotificationsClient anonymous = await NotificationsClient.ConnectAsync(url);

        // The test expects the first id to reach only the first signed-in connection, and both ids
        // to reach both signed-in connections.
        await SendAsync(url, new { method = "notify", text = "to mario", userIds = new[] { "5e6f7a8b-9c0d-4e1f-a2b3-c4d5e6f7a8b9" } });
        Assert.Equal("to mario", await mario.NextAsync());

        await SendAsync(url, new { method = "notify", text = "to both", userIds = new[] { "5e6f7a8b-9c0d-4e1f-a2b3-c4d5e6f7a8b9", "6f7a8b9c-0d1e-4f2a-b3c4-d5e6f7a8b9c0" } });
        Assert.Equal("to both", await mario.NextAsync());
        Assert.Equal("to both", await giulia.NextAsync());

        await Task.Delay(300);
        Assert.Equal(new[] { "to both" }, giulia.Texts);
        // After the pause, the second user has only the joint message and the anonymous connection
        // has nothing.
        Assert.Empty(anonymous.Texts);
    }

    /// <summary>
    /// Records the method name that the SendAsync extension passes to SendCoreAsync.
    /// </summary>
    private sealed class RecordingProxy : IClientProxy
    {
        public string? Method;

        public Task SendCoreAsync(string method, object?[] args, CancellationToken cancellationToken = default)
        {
            Method = method;
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task AProxySendUsesTheMessagesMethod()
    {
        RecordingProxy proxy = new();

        // The LabsMessage constructor argument becomes the hub method name.
        await proxy.SendAsync(new LabsMessage("orderShipped"));

        Assert.Equal("orderShipped", proxy.Method);
    }

    [Fact]
    public void InvalidBackplaneSettingsAreRefused()
    {
        // Builds options with the backplane switched on and the given provider and URL.
        LabsHubOptions Backplane(string? provider, string? url) => new() { UseBackplane = true, BackplaneOptions = { Provider = provider, Url = url } };

        // Four settings are each refused with ConfigurationErrorsException: an unknown provider,
        // Redis without a URL, a backplane switched on with no options, and an empty configuration
        // section.
        Assert.Throws<ConfigurationErrorsException>(() => new ServiceCollection().AddLabsHub(Backplane("memcached", "127.0.0.1:11211")));
        Assert.Throws<ConfigurationErrorsException>(() => new ServiceCollection().AddLabsHub(Backplane("redis", null)));
        Assert.Throws<ConfigurationErrorsException>(() => new ServiceCollection().AddLabsHub(o => o.UseBackplane = true));
        Assert.Throws<ConfigurationErrorsException>(() => new ServiceCollection().AddLabsHub(new ConfigurationBuilder().Build().GetSection("LabsHub")));
    }

    [RedisFact]
    public async Task TheRedisBackplaneCarriesMessagesAcrossInstances()
    {
        (string, string)[] backplane = { ("LabsHub__UseBackplane", "true"), ("LabsHub__BackplaneOptions__Url", RedisFactAttribute.Url!) };
        // Both processes get the same backplane settings through environment variables.
        await using ServiceProcess sending = await _backEnd.StartExampleAsync(backplane);
        await using ServiceProcess receiving = await _backEnd.StartExampleAsync(backplane);
        await using NotificationsClient client = await NotificationsClient.ConnectAsync(receiving.Url);

        // The message is sent to one process and received by a client of the other, so it must
        // travel through Redis.
        await SendAsync(sending.Url, new { method = "notify", text = "across" });

        Assert.Equal("across", await client.NextAsync());
    }
}
