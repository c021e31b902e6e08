/*
 * Build step that generates the app config with binding redirects for the project containing this
 * class, delegating entirely to BindingRedirects with this class as the project marker.
 */
namespace JetBrains.DPA.Protocol.Backend.BuildScript
{
  using JetBrains.Application.BuildScript.BindingRedirects;
  using JetBrains.Application.BuildScript.Compile;
  using JetBrains.Application.BuildScript.Solution;
  using JetBrains.Application.BuildScript;
  using JetBrains.Build;

  public class GenerateAppConfig
  {
    [BuildStep]
    public static SubplatformFileForPackagingFast[] Run(AllAssembliesOnEverything allass, ProductHomeDirArtifact homedir) =>
      BindingRedirects.GenerateAppConfigForBuildScriptClassOfThatProject<GenerateAppConfig>(allass, homedir);
  }
}
