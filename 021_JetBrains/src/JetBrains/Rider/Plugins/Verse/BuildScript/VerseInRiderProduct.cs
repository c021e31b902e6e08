/*
 * Names the Verse subplatform and its dotfiles folder for the build scripts. When that
 * subplatform's assemblies are in the sources, it also contributes a packaging entry that marks
 * the subplatform as complementing Rider.
 */
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.PackageSpecification;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Diagnostics;
using System;
using JetBrains.Util;

namespace JetBrains.Rider.Plugins.Verse.BuildScript
{
  public class VerseInRiderProduct
  {
    public const string ProductTechnicalName = "Verse";

    /// <summary>
    /// Resolves to Plugins/verse/src/dotnet; the other build steps use this instance to refer to
    /// the same subplatform.
    /// </summary>
    public static readonly SubplatformName ThisSubplatformName = new SubplatformName((RelativePath)"Plugins" / "verse" / "src" / "dotnet");
    public static readonly RelativePath DotFilesFolder = @"plugins\rider-verse\dotnet";

    [BuildStep]
    public static SubplatformComponentForPackagingFast[] ProductMetaDependency(AllAssembliesOnSources allassSrc)
    {
      // Without the subplatform's assemblies, an empty array contributes no packaging component
      // rather than failing the step.
      if (!allassSrc.Has(ThisSubplatformName)) return Array.Empty<SubplatformComponentForPackagingFast>();
      return new SubplatformComponentForPackagingFast[1]
      {
        new(ThisSubplatformName, new JetPackageMetadata
        {
          Spec = new JetSubplatformSpec { ComplementedProductName = "Rider" },
        })
      };
    }
  }
}
