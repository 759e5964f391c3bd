namespace Aldavo.Labs.AspNetCore.ApiDocs.Configuration
{
    /// <summary>
    /// None adds no security definition; BrinebexIdentity registers the BrinebexBearer scheme.
    /// </summary>
    public enum ApiDocsAuthenticationMode
    {
        None,
        BrinebexIdentity
    }
}
