/*
 * Holds the CORS values that AddCorsPolicy reads to build each named policy.
 */
using Aldavo.Labs.AspNetCore.ConfigurationBuilder.Attributes;

namespace Aldavo.Labs.AspNetCore.Cors.Configuration;

[FromConfiguration("Cors", Optional = true)]
public class CorsSettings
{
    public bool AllowCredentials { get; set; }
    /// <summary>
    /// An empty array allows any origin, and any entry containing '*' turns on wildcard subdomain
    /// matching.
    /// </summary>
    public string[] AllowedOrigins { get; set; } = Array.Empty<string>();
    public string[] AllowedHeaders { get; set; } = Array.Empty<string>();
    public string[] AllowedMethods { get; set; } = Array.Empty<string>();
}
