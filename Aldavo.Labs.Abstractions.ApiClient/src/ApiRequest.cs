/*
 * Fluent builder for one HTTP call: it collects an endpoint, query pairs, headers and a JSON body,
 * then SendAsync turns them into an HttpRequestMessage sent through the shared HttpClient and
 * wraps the reply in an ApiResponse. The state is mutable and every setter returns the same
 * instance, so calls can be chained in any order before SendAsync.
 */
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Text;
using System.Net.Http.Headers;
using Aldavo.Labs.Services.Serializer.JsonSerializer;

namespace Aldavo.Labs.Abstractions.ApiClient;

public class ApiRequest
{
    private readonly HttpClient                                 _httpClient;
    private readonly HttpMethod                                 _method;
    private readonly IJsonSerializer                            _jsonSerializer;

    private          string?                                    _endpoint;
    private          string?                                    _content;

    public Uri Uri => new(_httpClient.BaseAddress, _endpoint);

    /// <summary>
    /// Query pairs are appended as key=value joined by '&amp;', each value URL-escaped, so values
    /// holding '&amp;', '=' or spaces reach the server as they are.
    /// </summary>
    public string Url
        => _search.Any()
            ? $"{Uri}?{string.Join('&', _search.Select(s => $"{s.Key}={Uri.EscapeDataString($"{s.Value}")}"))}"
            : Uri.ToString();

    /// <summary>
    /// Keys are compared case-sensitively, so "X-Id" and "x-id" become two entries.
    /// </summary>
    private readonly Dictionary<string, string>                         _headers = new();
    /// <summary>
    /// A list rather than a dictionary, so one key can repeat: adding "id" with values 1 and 2
    /// yields "?id=1&amp;id=2" in insertion order. Keys are written unescaped, and non-string
    /// values are formatted with the current culture.
    /// </summary>
    private readonly List<KeyValuePair<string, object>>                 _search  = new();

    private readonly string _responseContentType = "application/json";

    public ApiRequest(HttpClient httpClient, HttpMethod method, IJsonSerializer jsonSerializer, string endpoint)
    {
        _httpClient         = httpClient;
        _method             = method;
        _endpoint           = endpoint;
        _jsonSerializer     = jsonSerializer;
    }

    public ApiRequest ReplaceEndpoint(string endpoint)
    {
        _endpoint = endpoint;
        return this;
    }

    /// <summary>
    /// A null value adds nothing, so optional filters can be passed through without checks.
    /// </summary>
    public ApiRequest AddQuery<TValue>(string key, TValue? value)
        where TValue : notnull
    {
        if (value is not null)
            _search.Add(new KeyValuePair<string, object>(key, value));

        return this;
    }

    /// <summary>
    /// The default format writes milliseconds and the DateTime's Kind: "Z" for UTC, the offset for
    /// local time and nothing for an unspecified one. The text is culture-invariant.
    /// </summary>
    public ApiRequest AddQuery(string key, DateTime? dateTime, string format = "yyyy-MM-ddTHH:mm:ss.fffK")
        => AddQuery(key, dateTime?.ToString(format, CultureInfo.InvariantCulture));

    public ApiRequest AddQuery<TValue>(string key, IEnumerable<TValue?>? values)
        where TValue : notnull
    {
        // An array input is reused as is, and other sequences are copied once.
        TValue[]? array = values as TValue[] ?? values?.ToArray();

        // A null or empty sequence leaves the query unchanged rather than adding an empty key.
        if (array is null || !array.Any())
            return this;

        foreach (TValue value in array)
        {
            if (value is not null)
                _search.Add(new KeyValuePair<string, object>(key, value));
        }

        return this;
    }

    /// <summary>
    /// A second call with the same key overwrites the first value.
    /// </summary>
    public ApiRequest AddHeader(string key, string value)
    {
        _headers[key] = value;
        return this;
    }

    public ApiRequest RemoveHeader(string key)
    {
        if (_headers.ContainsKey(key))
            _headers.Remove(key);

        return this;
    }

    /// <summary>
    /// The object is serialized right away, so changes to it made afterwards are not sent. Passing
    /// null clears any earlier body.
    /// </summary>
    public ApiRequest Content(object? contentData)
    {
        _content = contentData != null
            ? _jsonSerializer.Serialize(contentData)
            : null;

        return this;
    }

    /// <summary>
    /// A new HttpRequestMessage is built on each call, so the same builder can be sent more than
    /// once.
    /// </summary>
    public async Task<ApiResponse> SendAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage httpRequest = new(_method, Url)
        {
            Version         = HttpVersion.Version11,
            VersionPolicy   = HttpVersionPolicy.RequestVersionOrLower
        };

        foreach (KeyValuePair<string, string> header in _headers)
            httpRequest.Headers.Add(header.Key, header.Value);

        httpRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(_responseContentType));

        // A null or empty body sends no content. StringContent would default to text/plain, so the
        // content type is replaced with application/json.
        if (!string.IsNullOrEmpty(_content))
        {
            httpRequest.Content             = new StringContent(_content, Encoding.UTF8);
            httpRequest.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        }

        HttpResponseMessage response    = await _httpClient.SendAsync(httpRequest, cancellationToken);

        return new ApiResponse(response, _jsonSerializer);
    }
}
