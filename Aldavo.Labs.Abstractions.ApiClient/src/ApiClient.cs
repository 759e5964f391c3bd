/*
 * Abstract base for typed HTTP clients: it holds the HttpClient, settings and JSON serializer
 * passed in by its derived class and turns an HTTP verb plus an endpoint into an ApiRequest
 * builder. Derived clients chain query, header and content calls on that builder, then send it.
 */
using System.Net.Http;
using Aldavo.Labs.Services.Serializer.JsonSerializer;
using Aldavo.Labs.Abstractions.ApiClient.Configuration;

namespace Aldavo.Labs.Abstractions.ApiClient;

public abstract class ApiClient<TSettings>
    where TSettings : IApiClientSettings
{
    /// <summary>
    /// Startup falls back to this value when the settings give a null or empty UserAgent.
    /// </summary>
    public const string DefaultUserAgent = "AldavoApiClient/1.0 .Net Client";

    protected readonly HttpClient   HttpClient;
    protected readonly TSettings    Options;
    protected readonly IJsonSerializer   JsonSerializer;

    protected ApiClient(TSettings options, HttpClient httpClient, IJsonSerializer jsonSerializer)
    {
        Options         = options;
        HttpClient      = httpClient;
        JsonSerializer  = jsonSerializer;
    }

    /// <summary>
    /// Each call returns a new builder, so query pairs, headers and content never carry over
    /// between requests.
    /// </summary>
    protected ApiRequest Request(HttpMethod method, string endpoint)
        => new(HttpClient, method, JsonSerializer, endpoint);

    protected ApiRequest Get(string endpoint)       => Request(HttpMethod.Get, endpoint);
    protected ApiRequest Post(string endpoint)      => Request(HttpMethod.Post, endpoint);
    protected ApiRequest Put(string endpoint)       => Request(HttpMethod.Put, endpoint);
    protected ApiRequest Patch(string endpoint)     => Request(HttpMethod.Patch, endpoint);
    protected ApiRequest Delete(string endpoint)    => Request(HttpMethod.Delete, endpoint);
}
