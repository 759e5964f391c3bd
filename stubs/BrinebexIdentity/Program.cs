// Stand-in for the Brinebex Identity sign-in service, for development and tests: it is not that
// service. It reads its applications and users from a JSON data file, issues access tokens (JWTs
// signed with the SigningKey setting) for a username and password, validates them and answers
// applications, in the JSON that BrinebexIdentityClient reads.
using System.ComponentModel.DataAnnotations;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Aldavo.Brinebex.Identity.Model.Constants;
using Aldavo.Brinebex.Identity.Model.Dto;
using Aldavo.Brinebex.Identity.Model.Dto.Request.Shared;
using Aldavo.Brinebex.Identity.Model.Dto.Response.Auth;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityApplications;
using Aldavo.Brinebex.Identity.Model.Dto.Response.IdentityUsers;
using Aldavo.Brinebex.Identity.Model.Entities;
using Aldavo.Labs.Services.Serializer.JsonSerializer;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;

const int DefaultAccessTokenValidity = 3600; // seconds, for applications that set none

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Services.AddJsonSerializer();
builder.Services.AddBrinebexIdentityModelDtoMapper();
var app = builder.Build();

var serializer = app.Services.GetRequiredService<IJsonSerializer>();
var mapper = app.Services.GetRequiredService<IMapper>();
var data = serializer.Deserialize<IdentityData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, app.Configuration["DataFile"]!)))!;
var signingKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(app.Configuration["SigningKey"]!));
var tokenHandler = new JwtSecurityTokenHandler { MapInboundClaims = false };
var validationParameters = new TokenValidationParameters
{
    ValidateIssuer = false,
    ValidateAudience = false,
    IssuerSigningKey = signingKey,
    ClockSkew = TimeSpan.Zero
};

IResult Json(object value) => Results.Text(serializer.Serialize(value), "application/json");

app.MapPost("v1/auth/token", async (HttpRequest request) =>
{
    using var reader = new StreamReader(request.Body);
    serializer.TryDeserialize(await reader.ReadToEndAsync(), out UsernameAndPasswordCredentialRequest? credentials);
    if (credentials is null || !Validator.TryValidateObject(credentials, new ValidationContext(credentials), null, true))
        return Results.BadRequest();

    var application = data.Applications.FirstOrDefault(a => a.Id.ToString() == request.Headers[BrinebexHeadersName.IdentityApplicationId].ToString());
    var user = data.Users.FirstOrDefault(u => u.ApplicationId == application?.Id && u.Username == credentials.Username && u.Password == credentials.Password);
    if (application is null || user is null)
        return Results.Unauthorized();

    var from = DateTime.UtcNow;
    var expiresAt = from.AddSeconds(application.AccessTokenValidity ?? DefaultAccessTokenValidity);
    var token = new JwtSecurityToken(
        claims: new[]
        {
            new Claim(BrinebexClaimKeys.IdentityUserId, user.Id.ToString()),
            new Claim(BrinebexClaimKeys.IdentityApplicationId, application.Id.ToString()),
            new Claim(BrinebexClaimKeys.IdentityTokenId, Guid.NewGuid().ToString())
        },
        notBefore: from,
        expires: expiresAt,
        signingCredentials: new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256));

    return Json(new AuthDataBaseDto
    {
        Account = mapper.Map<IdentityUserBaseDto>(user),
        AccessToken = new AuthenticationTokenBaseDto { Token = tokenHandler.WriteToken(token), From = from, ExpiresAt = expiresAt }
    });
});

app.MapGet("v1/auth/validate", ([FromQuery(Name = BrinebexQueryParamKeys.AccessToken)] string? accessToken) =>
{
    ClaimsPrincipal principal;
    try
    {
        principal = tokenHandler.ValidateToken(accessToken, validationParameters, out _);
    }
    catch (Exception)
    {
        return Results.Unauthorized();
    }

    var user = data.Users.FirstOrDefault(u => u.Id.ToString() == principal.FindFirstValue(BrinebexClaimKeys.IdentityUserId));
    var application = data.Applications.FirstOrDefault(a => a.Id == user?.ApplicationId && a.Id.ToString() == principal.FindFirstValue(BrinebexClaimKeys.IdentityApplicationId));
    if (user is null || application is null)
        return Results.Unauthorized();

    return Json(new ValidatedAccessTokenBaseDto
    {
        Application = mapper.Map<IdentityApplicationBaseDto>(application),
        User = mapper.Map<IdentityUserBaseDto>(user)
    });
});

app.MapGet("v1/applications/{id:guid}", (Guid id) =>
    data.Applications.FirstOrDefault(a => a.Id == id) is { } application
        ? Json(mapper.Map<IdentityApplicationBaseDto>(application))
        : Results.NotFound());

app.Run();

/// <summary>
/// The content of the data file.
/// </summary>
internal class IdentityData
{
    public List<IdentityApplication> Applications { get; set; } = new();
    public List<IdentityUser> Users { get; set; } = new();
}
