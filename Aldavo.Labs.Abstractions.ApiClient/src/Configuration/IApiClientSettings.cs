/*
 * Connection settings that Startup reads to configure each client's HttpClient.
 */
using System.Collections.Generic;

namespace Aldavo.Labs.Abstractions.ApiClient.Configuration;

public interface IApiClientSettings
{
    string Host { get; }

    string UserAgent { get; }

    Dictionary<string, string> Headers { get; }
}
