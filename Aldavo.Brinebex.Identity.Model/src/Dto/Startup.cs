/*
 * Registers AutoMapper with constructor mapping turned off, scanning for maps only in the
 * assemblies already loaded when this runs.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Aldavo.Brinebex.Identity.Model.Dto;

public static class Startup {
    public static IServiceCollection AddBrinebexIdentityModelDtoMapper(this IServiceCollection serviceCollection) =>
        serviceCollection.AddAutoMapper(configuration => {
            configuration.DisableConstructorMapping();
            configuration.AddMaps(AppDomain.CurrentDomain.GetAssemblies());
        });
}
