/*
 * Build step that adds two runtime configuration JSON files, a general one and a Windows one, to
 * the package of the current subplatform. It does this only when that subplatform is built from
 * sources.
 */
namespace JetBrains.DPA.Protocol.Backend.BuildScript
{
  using System;
  using System.Collections.Generic;
  using JetBrains.Annotations;
  using JetBrains.Application.BuildScript;
  using JetBrains.Application.BuildScript.Compile;
  using JetBrains.Application.BuildScript.Solution;
  using JetBrains.Build;
  using JetBrains.Util;
  using JetBrains.Util.Storage;

  public static class CopyDPAProtocolBackendRuntimeConfig
  {
    [BuildStep]
    public static IEnumerable<SubplatformFileForPackagingFast> Run([NotNull] ProductHomeDirArtifact homedir, AllAssembliesOnEverything aas)
    {
      if (homedir == null)
        throw new ArgumentNullException(nameof(homedir));

      var currentSubplatform = CurrentSubplatformLocator.GetSubplatform(aas);
      // Any other kind of subplatform yields an empty sequence, so neither file is packaged.
      if (currentSubplatform is SubplatformOnSources)
      {
        // Both files are read from the subplatform's folder under the product home directory, and
        // each is tagged with the subplatform's name.
        yield return new SubplatformFileForPackagingFast(
          ImmutableFileItem.CreateFromDisk(homedir.ProductHomeDir / currentSubplatform.Name.RelativePath /
                                           $"JetBrains.DPA.Protocol.Backend.runtimeconfig.json"),
          currentSubplatform.Name);
        yield return new SubplatformFileForPackagingFast(
          ImmutableFileItem.CreateFromDisk(homedir.ProductHomeDir / currentSubplatform.Name.RelativePath /
                                           $"JetBrains.DPA.Protocol.Backend.windows.runtimeconfig.json"),
          currentSubplatform.Name);
      }
    }
  }
}
