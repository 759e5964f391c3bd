using Aldavo.Brinebex.Identity.Model.Constants;
using Aldavo.Brinebex.Identity.Model.Dto.Response.Auth;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Labs.Abstractions.ApiClient;
using Aldavo.Labs.Services.Serializer.JsonSerializer;

namespace Aldavo.Brinebex.Identity.Client;

/// <summary>
/// Client of the Brinebex Identity service. Each call returns null when the service does not answer
/// with a success.
/// </summary>
public class BrinebexIdentityClient : ApiClient<BrinebexIdentityClientSettings>
{
    public BrinebexIdentityClient(BrinebexIdentityClientSettings options, HttpClient httpClient, IJsonSerializer jsonSerializer)
        : base(options, httpClient, jsonSerializer)
    {
    }

    /// <summary>
    /// Validates an access token, giving the application and the user it was issued for.
    /// </summary>
    public Task<ValidatedAccessTokenBaseDto?> ValidateTokenAsync(string accessToken)
        => ReadAsync<ValidatedAccessTokenBaseDto>(Get("v1/auth/validate").AddQuery(BrinebexQueryParamKeys.AccessToken, accessToken));

    public Task<IdentityApplicationBaseDto?> GetApplicationAsync(Guid applicationId)
        => ReadAsync<IdentityApplicationBaseDto>(Get($"v1/applications/{applicationId}"));

    private static async Task<T?> ReadAsync<T>(ApiRequest request) where T : class
    {
        ApiResponse response = await request.SendAsync();
        return response.IsSuccess ? await response.ReadAsJsonAsync<T>() : null;
    }
}
