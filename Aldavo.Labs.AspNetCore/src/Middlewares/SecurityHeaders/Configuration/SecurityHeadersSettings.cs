/*
 * Settings marked for the optional SecurityHeaders configuration section. Enable switches the
 * feature on. Each string, when not blank, is either a response header value or, for SameSite, the
 * name of a SameSiteMode value.
 */
using Aldavo.Labs.AspNetCore.ConfigurationBuilder.Attributes;

namespace Aldavo.Labs.AspNetCore.Middlewares.SecurityHeaders.Configuration;

[FromConfiguration("SecurityHeaders", Optional = true)]
public class SecurityHeadersSettings {
    public bool Enable { get; set; }
    public string? XFrameOptions {get;set; }
    public string? XContentTypeOptions { get; set; }
    public string? ReferrerPolicy { get; set; }
    public string? PermissionsPolicy { get; set; }
    public string? SameSite { get; set; }
    public string? XXssProtection { get; set; }
    
}
