/*
 * Holds the constants that describe how the product ships inside Rider, plus a build step that
 * adds packaging metadata marking the current subplatform as a complement to Rider.
 */
using System;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.PackageSpecification;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.RiderActivator.BuildScript;


public static class DPAInRiderProduct
{
  /// <summary>
  /// This is a backslash-separated relative path, and the bundled-plugin artifact step reuses it.
  /// </summary>
  public static readonly RelativePath DotFilesFolder = "plugins\\dpa\\DotFiles";

  public static readonly string ProductTechnicalName = "DpaRider";

  public static readonly global::JetBrains.Application.BuildScript.Solution.SubplatformName ShippedWithRiderSubplatform = new(
    (RelativePath)"Profilers/DPA/Ide/Rider"
  );

  [BuildStep]
  public static SubplatformComponentForPackagingFast[] ProductMetaDependency(AllAssembliesOnEverything allass)
  {
    var subplatform = CurrentSubplatformLocator.GetSubplatform(allass);
    // Subplatforms not built from sources get an empty array and so no metadata. Otherwise a
    // single component is returned that carries the subplatform's name, with
    // ComplementedProductName set to "Rider".
    return subplatform is not SubplatformOnSources
      ? Array.Empty<SubplatformComponentForPackagingFast>()
      : [
        new SubplatformComponentForPackagingFast(
          subplatform.Name
          , new JetPackageMetadata
            {
              Spec = new JetSubplatformSpec
                {
                  ComplementedProductName = "Rider"
                }
            }
        ),
      ];
  }
}
