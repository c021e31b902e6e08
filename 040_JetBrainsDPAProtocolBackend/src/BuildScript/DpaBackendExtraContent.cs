/*
 * Packages the files of the VS.Backend/Content folder under the backend subplatform's product home
 * directory, tagging each with that subplatform's name. Nothing is yielded when the subplatform is
 * not built from sources.
 */
namespace JetBrains.DPA.Protocol.Backend.BuildScript
{
  using System.Collections.Generic;
  using Application.BuildScript.Compile;
  using Application.BuildScript.Solution;
  using Build;
  using Util;
  using Util.Storage;

  public static class DpaBackendExtraContent
  {
    [BuildStep]
    public static IEnumerable<SubplatformFileForPackagingFast> ToSubplatformPackage(AllAssembliesOnSources aas, AllAssembliesOnEverything allAssembliesOnEverything)
    {
      var subplatformName = DpaBackendConstants.GetSubplatform(allAssembliesOnEverything);
      if (subplatformName is not SubplatformOnSources subplatform)
        yield break;

      var buildContentLocation = aas.ProductHomeDir / subplatformName.Name.RelativePath / DpaBackendConstants.ExtraContent;

      // Each file becomes its own package entry, read from disk; an empty folder yields nothing.
      foreach (var file in buildContentLocation.GetChildFiles())
        yield return new SubplatformFileForPackagingFast(subplatform.Name, ImmutableFileItem.CreateFromDisk(file));
    }
  }
}
