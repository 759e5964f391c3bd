using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;
using Aldavo.Brinebex.Identity.Client;
using Aldavo.Brinebex.Identity.Model.Constants;
using Aldavo.Brinebex.Identity.Model.Dto.Response.Auth;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityUsers;
using System.IdentityModel.Tokens.Jwt;

namespace Aldavo.Brinebex.Identity.JwtBearer.Scheme;

/// <summary>
///     The <b>Brinebex Identity Scheme</b> Authentication Handler <br />
///     Retrieve the access token and validate it with BRINEBEX Identity <br />
///     Optionally also validate the application and other information
/// </summary>
public class BrinebexIdentityAuthHandler : AuthenticationHandler<BrinebexIdentityAuthHandlerOptions>
{
    /// <summary>
    ///     The scheme used for the <see cref="BrinebexIdentityAuthHandler" />
    /// </summary>
    public const string SchemeName = "BrinebexIdentity.Scheme";

    private readonly BrinebexIdentityClient _brinebexIdentityClient;
    private readonly BrinebexIdentityUser _brinebexIdentityUser;
    private readonly IMemoryCache _memoryCache;

    /// <summary>
    ///     Create a new instance of the <see cref="BrinebexIdentityAuthHandler" />
    /// </summary>
    /// <param name="options">The Brinebex Identity Auth Handler options, see <see cref="BrinebexIdentityAuthHandlerOptions" /></param>
    /// <param name="logger">The logger instance ( see <see cref="ILoggerFactory" /> )</param>
    /// <param name="encoder">The Url encoder instance ( see <see cref="UrlEncoder" /> )</param>
    /// <param name="clock">The clock instance ( see <see cref="ISystemClock" /> )</param>
    /// <param name="brinebexIdentityClient">The BRINEBEX Identity Client</param>
    /// <param name="memoryCache">The internal Memory cache to use</param>
    /// <param name="brinebexIdentityUser">The injected instance of <see cref="BrinebexIdentityUser" /></param>
    public BrinebexIdentityAuthHandler(
        IOptionsMonitor<BrinebexIdentityAuthHandlerOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        ISystemClock clock,
        BrinebexIdentityClient brinebexIdentityClient,
        IMemoryCache memoryCache,
        BrinebexIdentityUser brinebexIdentityUser
    ) : base(options, logger, encoder, clock) {
        this._brinebexIdentityClient = brinebexIdentityClient;
        this._memoryCache       = memoryCache;
        this._brinebexIdentityUser   = brinebexIdentityUser;
    }

    /// <inheritdoc cref="AuthenticationHandler{TOptions}.HandleAuthenticateAsync" />
    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // Authentication runs first so that an application carried by the token is already set
        // when HasApplication is checked. The header or query string only fills the gap. The
        // lookup runs even after a failed authentication and never changes the result.
        AuthenticateResult result = await this.AuthenticateRequestAsync();

        // Try to load the application
        if (!this._brinebexIdentityUser.HasApplication)
        {
            await this.LoadBrinebexApplicationAsync();
        }

        return result;
    }

    /// <summary>
    ///     Validate the Access Token established from the request
    /// </summary>
    private async Task<AuthenticateResult> AuthenticateRequestAsync()
    {
        // Try to parse the access token
        if (!this.Request.Headers.TryGetValue(HeaderNames.Authorization, out StringValues authToken))
        {
            // Without the header the request fails, but the application lookup still runs
            // afterwards.
            return AuthenticateResult.Fail("Authorization Header is missing");
        }

        try
        {
            // This was validated by the presence of the authToken variable is set
            // since this token was also pre-validated the token must be present and set 
            string accessToken = authToken.ToString().Replace("Bearer ", "");

            // Try the cache first. On a miss, ask BRINEBEX Identity and store only non-null
            // answers, so rejected tokens are checked again every time.
            if (!this.TryGetAccessTokenDetails(accessToken, out ValidatedAccessTokenBaseDto? validateResponse))
            {
                validateResponse = await this._brinebexIdentityClient.ValidateTokenAsync(accessToken);
                if (validateResponse is not null)
                {
                    // An exception while caching, such as one from decoding the token, lands in
                    // the catch below and fails the request.
                    this.CacheValidationResult(accessToken, validateResponse);
                }
            }

            if (validateResponse is null)
            {
                return AuthenticateResult.Fail("Invalid Token");
            }

            // Setting the basic Authentication Header to the expected name, otherwise the Authenticate will fail
            AuthenticationTicket ticket = new(new ClaimsPrincipal(new ClaimsIdentity(new[] {
                new Claim(ClaimTypes.NameIdentifier, validateResponse.User.Id.ToString())
            }, nameof(BrinebexIdentityAuthHandler))), this.Scheme.Name);  

            // This throws if the injected user was already initialized, and the catch then reports
            // failure.
            this._brinebexIdentityUser.Initialize(validateResponse, accessToken);

            return AuthenticateResult.Success(ticket);
        }
        catch (Exception exception)
        {
            // Any exception, including one from the client, becomes a failed result instead of
            // propagating.
            this.Logger.LogWarning(exception, "Error parsing Token");
            return AuthenticateResult.Fail("Error parsing Token");
        }
    }

    /// <summary>
    ///     Retrieve the BRINEBEX Information application and set them in the BrinebexIdentityUser
    /// </summary>
    private async Task LoadBrinebexApplicationAsync()
    {
        // The header wins over the query string. A header that is not a valid GUID falls through
        // to the query string.
        Guid? applicationId = this.GetApplicationIdFromHeader(BrinebexHeadersName.IdentityApplicationId) ??
                              this.GetApplicationIdFromQueryString(BrinebexQueryParamKeys.IdentityApplicationId);

        if (applicationId is null)
        {
            return;
        }

        // Try to load the application from the cache
        bool isLoadedFromCache =
            this.TryGetApplicationFromCache(applicationId.Value, out IdentityApplicationBaseDto? application);

        // This matches testing isLoadedFromCache, since a cache hit always comes with a non-null
        // application.
        if (application is null)
        {
            // Retrieve the application from BRINEBEX Identity
            application = await this._brinebexIdentityClient.GetApplicationAsync(applicationId.Value);
        }

        // If the application is still null return without setting any value
        if (application is null)
        {
            return;
        }

        // Save the application on the BrinebexIdentityUser
        this._brinebexIdentityUser.SetApplication(application);

        // If the application was not loaded from cache save it on the cache
        if (!isLoadedFromCache)
        {
            // Only fetched applications are stored. An application that was not found is never
            // cached, so it is requested again next time.
            this.CacheApplication(application);
        }
    }

    private bool TryGetAccessTokenDetails(string token, [NotNullWhen(true)] out ValidatedAccessTokenBaseDto? validateResponse)
    {
        validateResponse = null;

        string key = GetTokenCacheKey(token);

        bool found = this._memoryCache.TryGetValue(key, out ValidatedAccessTokenBaseDto? cacheResult);
        
        if (found)
        {
            // Only non-null responses are ever stored, so a hit is never null.
            validateResponse = cacheResult!;
        }

        return found;
    }

    private bool TryGetApplicationFromCache(
        Guid applicationId,
        [NotNullWhen(true)] out IdentityApplicationBaseDto? application
    ) {
        application = null;

        string key = GetApplicationCacheKey(applicationId);

        if (this._memoryCache.TryGetValue(key, out IdentityApplicationBaseDto? cacheResult))
        {
            application = cacheResult;
        }

        return application is not null;
    }

    private void CacheValidationResult(string token, ValidatedAccessTokenBaseDto validateResponse)
    {
        string key = GetTokenCacheKey(token);
        // ValidTo is taken as UTC, and the entry lives at most until the token expires. It is
        // dropped sooner if unused for a minute. For example, a token expiring in 30 minutes and
        // used every 20 seconds stays cached for the full 30 minutes.
        JwtSecurityToken decodedToken = new(token);
        // A size of 1 matters only when the cache has a SizeLimit. In that case Set throws for an
        // entry without a size.
        MemoryCacheEntryOptions options = new MemoryCacheEntryOptions()
            .SetSize(1) // Number of item stored in the cache
            .SetSlidingExpiration(TimeSpan.FromMinutes(1)) // Refresh the cache if some minutes have been used
            .SetAbsoluteExpiration(new DateTimeOffset(decodedToken.ValidTo.Ticks, TimeSpan.Zero)); // Expire the cache if the token is expired

        this._memoryCache.Set(key, validateResponse, options);
    }

    private void CacheApplication(IdentityApplicationBaseDto application)
    {
        string key = GetApplicationCacheKey(application.Id);
        
        // An idle entry goes after 1 minute. The 5-minute cap still reloads a busy entry, so one
        // read every 30 seconds is refetched after 5 minutes.
        MemoryCacheEntryOptions options = new MemoryCacheEntryOptions()
            .SetSize(1) // Number of item stored in the cache
            .SetSlidingExpiration(TimeSpan.FromMinutes(1)) // Refresh the cache if 1 minutes have been used
            .SetAbsoluteExpiration(TimeSpan.FromMinutes(5)); // At every 5 minutes reload the cache

        this._memoryCache.Set(key, application, options);
    }

    private Guid? GetApplicationIdFromHeader(string key)
    {
        if (!this.Request.Headers.TryGetValue(key, out StringValues values))
        {
            return null;
        }

        // StringValues joins repeated values with commas, so a header sent twice fails to parse
        // and counts as absent.
        if (!Guid.TryParse(values.ToString(), out Guid applicationId))
        {
            return null;
        }

        return applicationId;
    }

    /// <summary>
    ///     Retrieve the BRINEBEX Application id from the parameter of the request
    /// </summary>
    /// <returns>The application id or null if not present or invalid</returns>
    public Guid? GetApplicationIdFromQueryString(string key)
    {
        if (!this.Request.Query.TryGetValue(key, out StringValues values))
        {
            return null;
        }

        if (!Guid.TryParse(values.ToString(), out Guid applicationId))
        {
            return null;
        }

        return applicationId;
    }

    /// <summary>
    /// The full token is the key, so each distinct token string gets its own entry. The prefixes
    /// keep token keys and application keys apart.
    /// </summary>
    private static string GetTokenCacheKey(string token) =>
        $"{nameof(BrinebexIdentityAuthHandler)}::token_cache::{token}";

    private static string GetApplicationCacheKey(Guid id) =>
        $"{nameof(BrinebexIdentityAuthHandler)}::application_cache::{id}";
}
