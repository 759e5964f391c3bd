/*
 * Wraps an HttpResponseMessage so callers can check the status and read the body as text or as an
 * object decoded by the shared JSON serializer.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Aldavo.Labs.Services.Serializer.JsonSerializer;

namespace Aldavo.Labs.Abstractions.ApiClient;

public class ApiResponse
{
    private readonly HttpResponseMessage    _httpResponse;
    private readonly IJsonSerializer        _jsonSerializer;

    /// <summary>
    /// True only for status codes 200 to 299.
    /// </summary>
    public bool IsSuccess => _httpResponse.IsSuccessStatusCode;
    public bool IsError => !IsSuccess;

    public ApiResponse(HttpResponseMessage httpResponse, IJsonSerializer jsonSerializer)
    {
        _httpResponse       = httpResponse;
        _jsonSerializer     = jsonSerializer;
    }

    /// <summary>
    /// Throws HttpRequestException on a non-success status; otherwise returns the same instance so
    /// a read can be chained.
    /// </summary>
    public ApiResponse EnsureSuccessStatusCode()
    {
        _httpResponse.EnsureSuccessStatusCode();
        return this;
    }

    public Task<string> ReadAsStringAsync()
        => _httpResponse.Content.ReadAsStringAsync();

    /// <summary>
    /// Reads the whole body into a string before deserializing it.
    /// </summary>
    public async Task<T> ReadAsJsonAsync<T>()
    {
        string content  = await ReadAsStringAsync();
        return _jsonSerializer.Deserialize<T>(content);
    }
}
