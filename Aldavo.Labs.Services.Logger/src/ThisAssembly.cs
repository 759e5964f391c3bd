[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.5.119.9565")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
	internal const string AssemblyConfiguration = "Release";
	internal const string AssemblyFileVersion = "4.0.158.49713";
	internal const string AssemblyInformationalVersion = "4.0.158+c231d4d240";
	internal const string AssemblyName = "Aldavo.Labs.Services.Logger";
	internal const string AssemblyTitle = "Aldavo.Labs.Services.Logger";
	internal const string AssemblyVersion = "4.0.0.0";
	internal const string GitCommitId = "c231d4d2401f1ecf4988557c6d667a88acf0dbdd";
	internal const bool IsPrerelease = false;
	internal const bool IsPublicRelease = true;
	internal const string RootNamespace = "Aldavo.Labs.Services.Logger";
	internal static readonly System.DateTime GitCommitDate = new System.DateTime(638277770010000000L, System.DateTimeKind.Utc);
}
