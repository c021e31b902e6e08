// Stands in for the host build script's binding-redirect generator; .NET here loads by version without redirects, so there are none.
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.Solution;

namespace JetBrains.Application.BuildScript.BindingRedirects;

public static class BindingRedirects
{
  public static string GenerateLauncherAppDomainBindingRedirects() => "";

  /// <summary>The app config of the project declaring T, for its subplatform: without redirects there is none to package.</summary>
  public static SubplatformFileForPackagingFast[] GenerateAppConfigForBuildScriptClassOfThatProject<T>(AllAssembliesOnEverything allass, ProductHomeDirArtifact homedir) => [];
}
