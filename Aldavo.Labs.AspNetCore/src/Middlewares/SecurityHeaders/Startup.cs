/*
 * Registers SecurityHeadersSettings and, when it is enabled, adds a cookie policy and an inline
 * middleware that puts the configured headers on each response. AddSecurityHeaders must be called
 * first, because UseSecurityHeadersMiddleware resolves the settings with GetRequiredService, which
 * throws if they are not registered.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder;
using Aldavo.Labs.AspNetCore.Middlewares.SecurityHeaders.Configuration;

namespace Aldavo.Labs.AspNetCore.Middlewares.SecurityHeaders;

public static class Startup {
    public static IServiceCollection AddSecurityHeaders(this IServiceCollection services) {
        services.RegisterConfigurationFor<SecurityHeadersSettings>();
        return services;
    }

    public static IApplicationBuilder UseSecurityHeadersMiddleware(this IApplicationBuilder app) {

        // The settings are read once while the pipeline is built. With Enable false nothing is
        // added, not even the cookie policy.
        var settings = app.ApplicationServices.GetRequiredService<SecurityHeadersSettings>();
        if (!settings.Enable) {
            return app;
        }

        // SameSite is a cookie attribute, not a response header: the cookie policy sets it on
        // every cookie the application writes.
        if (!string.IsNullOrWhiteSpace(settings.SameSite)) {
            // The parse ignores case, so "strict" gives Strict. An unknown name throws while the
            // pipeline is built.
            app.UseCookiePolicy(new CookiePolicyOptions { MinimumSameSitePolicy = Enum.Parse<SameSiteMode>(settings.SameSite, true) });
        }

        app.Use(
            async (context, next) => {
                // Headers are added before next runs, while the response has not started. They are
                // then sent with whatever the rest of the pipeline writes. Blank settings add no
                // header.
                if (!context.Response.HasStarted) {
                    if (!string.IsNullOrWhiteSpace(settings.XFrameOptions)) {
                        context.Response.Headers.Add("X-Frame-Options", settings.XFrameOptions);
                    }

                    if (!string.IsNullOrWhiteSpace(settings.XContentTypeOptions)) {
                        context.Response.Headers.Add("X-Content-Type-Options", settings.XContentTypeOptions);
                    }
                    
                    if (!string.IsNullOrWhiteSpace(settings.ReferrerPolicy)) {
                        context.Response.Headers.Add("Referrer-Policy", settings.ReferrerPolicy);
                    }
                    
                    if (!string.IsNullOrWhiteSpace(settings.PermissionsPolicy)) {
                        context.Response.Headers.Add("Permissions-Policy", settings.PermissionsPolicy);
                    }
                    
                    if (!string.IsNullOrWhiteSpace(settings.XXssProtection)) {
                        context.Response.Headers.Add("X-XSS-Protection", settings.XXssProtection);
                    }

                }

                // Later middleware always runs, whether or not any header was added.
                await next();
            }
        );

        return app;
    }
}
