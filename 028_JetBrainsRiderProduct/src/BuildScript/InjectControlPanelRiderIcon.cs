/*
 * Packages the Rider icon file into the subplatform defined by this class. The subplatform is
 * looked up among all assemblies. If it is a sources subplatform, one file entry is yielded;
 * otherwise none is.
 */
using System.Collections.Generic;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.PackageSpecification;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Application.BuildScript.Solution.Deploy;
using JetBrains.Util;
using JetBrains.Util.Storage;


namespace JetBrains.Rider.Product.BuildScript
{
  public class InjectControlPanelRiderIcon
  {
    #region Build Script

    [JetBrains.Build.BuildStep]
    public static IEnumerable<SubplatformFileForPackagingFast> InjectIcon(ProductHomeDirArtifact productHomeDir, AllAssembliesOnEverything allass)
    {
      var res = allass.FindSubplatformByClass<InjectControlPanelRiderIcon>() as SubplatformOnSources;
      if (res != null)
      {
        // Builds the path from the product home directory down to Clipart/Rider.ico; for example,
        // subplatform path A/B gives <home>/A/B/Clipart/Rider.ico.
        FileSystemPath icon = productHomeDir.ProductHomeDir / res.Name.RelativePath / (RelativePath)"Clipart" / (RelativePath)"Rider.ico";
        yield return new SubplatformFileForPackagingFast(res.Name, ImmutableFileItem.CreateFromDisk(icon));
      }
    }

    #endregion
  }
}
