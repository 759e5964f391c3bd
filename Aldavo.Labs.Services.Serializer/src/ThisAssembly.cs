using System;
using System.Diagnostics.CodeAnalysis;

[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.5.119.9565")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyInformationalVersion = "2.0.6+8dfdf82d6e";

    internal const string AssemblyName = "Aldavo.Labs.Services.Serializer";

    internal const string AssemblyTitle = "Aldavo.Labs.Services.Serializer";

    internal const string AssemblyVersion = "2.0.0.0";

    internal const string AssemblyFileVersion = "2.0.6.36349";

    internal const string RootNamespace = AssemblyName;

    internal const bool IsPrerelease = false;

    internal const bool IsPublicRelease = true;

    internal const string GitCommitId = "8dfdf82d6e1fe47c21c959ede59fa851fe3c423e";

    /// <summary>
    /// Gets the commit date of the <see cref="GitCommitId"/>
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(638037585770000000L, DateTimeKind.Utc);

    /// <summary>
    /// The configuration (e.g. Debug or Release) the assembly was built with.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";
}
