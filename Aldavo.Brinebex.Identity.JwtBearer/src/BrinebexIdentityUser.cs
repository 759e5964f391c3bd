using System.Diagnostics.CodeAnalysis;
using Aldavo.Brinebex.Identity.Model.Dto.Response.Auth;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityUsers;

#pragma warning disable CS8775 // Internal Use ONLY

namespace Aldavo.Brinebex.Identity.JwtBearer;

/// <summary>
///     BRINEBEX Identity User Details
/// </summary>
public class BrinebexIdentityUser
{
    /// <summary>
    /// These stay null until Initialize runs. Until then the non-nullable accessors below throw a
    /// plain Exception.
    /// </summary>
    private string? _accessToken;
    private IdentityApplicationBaseDto? _application;
    private ValidatedAccessTokenBaseDto? _validateResponse;

    /// <summary>
    ///     Retrieve the Application details of this request,
    ///     if any are expected.
    /// </summary>
    public IdentityApplicationBaseDto Application =>
        this._application ?? throw new Exception();
    
    /// <summary>
    ///     Retrieve a list of Gesto Campaigns associated with this application
    /// </summary>
    public IEnumerable<int> GestoCampaignsId =>
        this._application?.GestoCampaignsId.ToArray() ?? Array.Empty<int>();
    
    /// <summary>
    ///     Retrieve all Orders associated with this application
    /// </summary>
    public IEnumerable<int> OrdersId =>
        this._application?.OrdersId.ToArray() ?? Array.Empty<int>();

    /// <summary>
    ///     The User associated with this request, if any user are required.
    /// </summary>
    public IdentityUserBaseDto User =>
        this._validateResponse?.User ?? throw new Exception();

    /// <summary>
    ///     Retrieve the Email associated with this account
    /// </summary>
    public string? Email => this.IsAuthenticated ? this.User.Email : null;

    /// <summary>
    ///     Retrieve the Fiscal Code associated with this account
    /// </summary>
    public string? FiscalCode => !this.IsAuthenticated || this.Application.IdentityProvider != Model.Enums.IdentityProvider.FiscalCode
        ? null
        : this.User.Username;

    /// <summary>
    ///     Retrieve the Tax Code associated with this account
    /// </summary>
    public string? TaxCode => !this.IsAuthenticated || this.Application.IdentityProvider != Model.Enums.IdentityProvider.TaxCode
        ? null
        : this.User.Username;

    /// <summary>
    ///     Retrieve the JWT Token set in the request
    /// </summary>
    public string AccessToken => this._accessToken ?? throw new Exception();

    /// <summary>
    ///     Indicate whether the HTTP request is authenticated or not
    /// </summary>
    [MemberNotNullWhen(true, nameof(Application), nameof(User))]
    public bool IsAuthenticated => this._validateResponse is not null;

    /// <summary>
    ///     Indicate whether an application was linked to this request or not
    /// </summary>
    [MemberNotNullWhen(true, nameof(Application))]
    public bool HasApplication => this._application is not null;

    /// <summary>
    /// This may run only once per instance, and a second call throws. The guard checks only the
    /// validation response.
    /// </summary>
    internal void Initialize(ValidatedAccessTokenBaseDto validateResponse, string token)
    {
        if (this._validateResponse is not null)
        {
            throw new Exception("BrinebexIdentityUser has already been initialized");
        }

        this._accessToken = token;
        this._validateResponse = validateResponse;
        // This always overwrites any application set earlier through SetApplication, even when the
        // token carries none.
        this._application = validateResponse.Application;
    }

    /// <summary>
    /// There is no once-only guard here, so the latest call wins. The handler calls this only when
    /// no application came with the token.
    /// </summary>
    internal void SetApplication(IdentityApplicationBaseDto application) => this._application = application;
}
