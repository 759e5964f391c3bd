/*
 * Registers the exception middleware as a scoped service, which IMiddleware-based activation
 * needs, and adds it to the request pipeline. AddExceptionMiddleware must run before
 * UseExceptionMiddleware is used.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Aldavo.Labs.AspNetCore.Middlewares.ExceptionsMiddleware;

public static class Startup {
    public static IServiceCollection AddExceptionMiddleware(this IServiceCollection services) {
        return services.AddScoped<ExceptionMiddleware>();
    }

    public static IApplicationBuilder UseExceptionMiddleware(this IApplicationBuilder builder) {
        return builder.UseMiddleware<ExceptionMiddleware>();
    }
}
