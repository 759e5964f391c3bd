/*
 * Runs a built project's DLL through the dotnet host as a child process on a free loopback port,
 * and gathers its standard output and error into one buffer. StartAsync builds the instance,
 * starts the process and its asynchronous reads, then polls the URL until any HTTP response comes
 * back. If the process exits first, or 150 tries at 200 ms pass, it disposes the process and
 * throws with the captured output. DisposeAsync kills the process tree if it is still running and
 * waits for it to exit.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Backend.Tests.Infrastructure;

/// <summary>
/// A built program of this repository (the example back end or the identity stand-in) run as its own
/// process on a free loopback port, as the README starts it.
/// </summary>
public sealed class ServiceProcess : IAsyncDisposable
{
    /// <summary>
    /// With output in &lt;tests&gt;/bin/&lt;Configuration&gt;/&lt;framework&gt;/, Name is the
    /// framework folder and Parent.Name the configuration. The constructor reuses both to find the
    /// other project's build made with the same settings.
    /// </summary>
    private static readonly DirectoryInfo TestOutput = new(AppContext.BaseDirectory);
    /// <summary>
    /// Four steps up from bin/&lt;Configuration&gt;/&lt;framework&gt; under the test project reach
    /// the folder that contains it.
    /// </summary>
    public static readonly string RepositoryRoot = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    private readonly Process _process;
    private readonly StringBuilder _output = new();

    public string Url { get; }
    /// <summary>
    /// Locked because the output and error handlers append from other threads while tests may read.
    /// </summary>
    public string Output { get { lock (_output) return _output.ToString(); } }

    private ServiceProcess(string projectFolder, string assemblyName, int port, IDictionary<string, string?> environment)
    {
        // A literal loopback address is used both for --urls and for the client requests, so the
        // two always agree.
        Url = $"http://127.0.0.1:{port}";
        string folder = Path.Combine(RepositoryRoot, projectFolder);
        ProcessStartInfo start = new("dotnet")
        {
            WorkingDirectory = folder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            ArgumentList = { Path.Combine(folder, "bin", TestOutput.Parent!.Name, TestOutput.Name, assemblyName + ".dll"), "--urls", Url }
        };
        // Forces the Development environment and removes any inherited DOTNET_ENVIRONMENT, so no
        // value from the test process competes with it.
        start.Environment["ASPNETCORE_ENVIRONMENT"] = "Development";
        start.Environment.Remove("DOTNET_ENVIRONMENT");
        // Caller settings are applied last, so they can override anything set above, including the
        // environment name.
        foreach ((string key, string? value) in environment)
            start.Environment[key] = value;

        _process = new Process { StartInfo = start };
        // At end of stream Data is null, and AppendLine(null) then adds only a line break.
        _process.OutputDataReceived += (_, line) => { lock (_output) _output.AppendLine(line.Data); };
        _process.ErrorDataReceived += (_, line) => { lock (_output) _output.AppendLine(line.Data); };
    }

    public static async Task<ServiceProcess> StartAsync(string projectFolder, string assemblyName, IDictionary<string, string?>? environment = null)
    {
        ServiceProcess service = new(projectFolder, assemblyName, FreePort(), environment ?? new Dictionary<string, string?>());
        service._process.Start();
        // The asynchronous line reads may only begin after Start, and without them nothing fills
        // the output buffer.
        service._process.BeginOutputReadLine();
        service._process.BeginErrorReadLine();

        using HttpClient client = new();
        // At most 150 tries with 200 ms between them, about 30 seconds plus request time.
        for (int attempt = 0; attempt < 150; attempt++)
        {
            if (service._process.HasExited)
                break;
            try
            {
                // Any response, even a 404, shows the server is listening. Only connection
                // failures (HttpRequestException) lead to a retry.
                await client.GetAsync(service.Url);
                return service;
            }
            catch (HttpRequestException)
            {
                await Task.Delay(200);
            }
        }

        // Waiting for exit first also waits for the redirected streams to finish, so the exception
        // message carries the complete output.
        await service.DisposeAsync();
        throw new InvalidOperationException($"{assemblyName} did not start:\n{service.Output}");
    }

    /// <summary>
    /// Port 0 makes the OS pick a free port, and the listener is stopped right away so the child
    /// process can bind it.
    /// </summary>
    public static int FreePort()
    {
        TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public async ValueTask DisposeAsync()
    {
        // Kills the whole tree, so any child processes also end before the wait.
        if (!_process.HasExited)
            _process.Kill(entireProcessTree: true);
        await _process.WaitForExitAsync();
        _process.Dispose();
    }
}
