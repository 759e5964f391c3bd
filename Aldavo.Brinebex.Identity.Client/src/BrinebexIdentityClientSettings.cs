using Aldavo.Labs.Abstractions.ApiClient.Configuration;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder.Attributes;

namespace Aldavo.Brinebex.Identity.Client;

/// <summary>
/// Where the Brinebex Identity service is, read from the "BrinebexIdentity" configuration section.
/// </summary>
[FromConfiguration("BrinebexIdentity")]
public class BrinebexIdentityClientSettings : IApiClientSettings
{
    public string Host { get; set; } = string.Empty;
    public string UserAgent { get; set; } = string.Empty;
    public Dictionary<string, string> Headers { get; set; } = new();
}
