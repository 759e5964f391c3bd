namespace Aldavo.Labs.AspNetCore {
    using System.CodeDom.Compiler;

    /// <summary>Provides MSBuild properties as compile-time constants.</summary>
    [GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.133.12845")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal static partial class ThisAssembly {
        /// <summary>Gets the identifier based on compile configuration.</summary>
        internal const string AssemblyConfiguration = "Release";
        /// <summary>Defines the product file version, based on the assembly attribute.</summary>
        internal const string AssemblyFileVersion = "4.0.271.8633";
        /// <summary>Defines the product informational version, based on the assembly attribute.</summary>
        internal const string AssemblyInformationalVersion = "4.0.271+21b9c3e58a";
        /// <summary>Defines the product name, based on the unique assembly attribute within the project.</summary>
        internal const string AssemblyName = "Aldavo.Labs.AspNetCore";
        /// <summary>Defines the product title, based on the assembly attribute.</summary>
        internal const string AssemblyTitle = "Aldavo.Labs.AspNetCore";
        /// <summary>Defines the product version, based on the assembly attribute.</summary>
        internal const string AssemblyVersion = "4.0.0.0";
        /// <summary>Gets the last Git commit ID.</summary>
        internal const string GitCommitId = "21b9c3e58afb7069ef4ed4aa031e70f4dd31a01b";
        /// <summary>Gets the date of the last Git commit.</summary>
        internal static readonly System.DateTime GitCommitDate = new System.DateTime(638454057730000000L, System.DateTimeKind.Utc);
        /// <summary>Gets a value indicating whether this is a prerelease build.</summary>
        internal const bool IsPrerelease = false;
        /// <summary>Gets a value indicating whether this is a public release build.</summary>
        internal const bool IsPublicRelease = true;
        /// <summary>Gets the root namespace of the project.</summary>
        internal const string RootNamespace = "Aldavo.Labs.AspNetCore";
    }
}
