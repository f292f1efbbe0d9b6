using System;

/// <summary>Provides access to the assembly and Git version information, for stamping into diagnostics.</summary>
[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "1.0.81.63640";
    internal const string AssemblyInformationalVersion = "1.0.81+f898858f50";
    internal const string AssemblyName = "Resto.Front.Api.MivoFen";
    internal const string AssemblyTitle = "Resto.Front.Api.MivoFenPlugin";
    internal const string AssemblyVersion = "1.0.81.63640";

    /// <summary>The Git source control commit ID.</summary>
    internal const string GitCommitId = "f898858f500e04e6b782e408613fa36aa4d5f52b";

    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = true;
    internal const string RootNamespace = "Resto.Front.Api.MivoFen";

    /// <summary>The Git source control commit date.</summary>
    internal static readonly DateTime GitCommitDate = new DateTime(639241220550000000, DateTimeKind.Utc);

    /// <summary>The Git source control commit author date.</summary>
    internal static readonly DateTime GitCommitAuthorDate = new DateTime(639241220550000000, DateTimeKind.Utc);
}
