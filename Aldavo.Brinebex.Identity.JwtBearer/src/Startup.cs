using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Aldavo.Brinebex.Identity.Client;
using Aldavo.Brinebex.Identity.JwtBearer.Scheme;

namespace Aldavo.Brinebex.Identity.JwtBearer;

/// <summary>
///     Configure the Startup Component for Brinebex Service
/// </summary>
public static class Startup
{
    /// <summary>
    ///     Configure the Aspnetcore for adding Brinebex Identity Authentication
    /// </summary>
    /// <param name="builder">The Authentication Builder</param>
    /// <param name="options">Brinebex Identity Options</param>
    /// <returns>The AuthenticationBuilder with new configurations applied</returns>
    public static AuthenticationBuilder AddBrinebexIdentityJwtBearer(
        this AuthenticationBuilder builder,
        BrinebexIdentityBearerOptions? options = null
    ) {
        options ??= new BrinebexIdentityBearerOptions();

        // Add the Cache Service if requested; it is the application's shared cache, so no size
        // limit is set on it
        if (options.UseCache)
        {
            builder.Services.AddMemoryCache();
        }
        
        // Add the Brinebex Client
        builder.Services.AddBrinebexIdentityClient();

        // A Service used to hold the current identity details 
        builder.Services.AddScoped<BrinebexIdentityUser>();

        // Add Scheme for authentication
        builder.AddScheme<BrinebexIdentityAuthHandlerOptions, BrinebexIdentityAuthHandler>(
            BrinebexIdentityAuthHandler.SchemeName,
            _ => { /* No other action are required */ }
        );

        return builder;
    }
}
