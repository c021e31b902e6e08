/*
 * A build step that yields a Rider bundled-product artifact for the dotCover plugin, built from
 * the product's technical name, subplatform name, dot-files folder and a true flag.
 */
using JetBrains.Build;
using JetBrains.dotCover.EntryPoints.Rider.BuildScript;
using JetBrains.Rider.Backend.Install;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Install;

#nullable disable

public static class AdvertiseRiderBundledPlugin
{
  [BuildStep]
  public static RiderBundledProductArtifact ShipDotCoverWithRider() =>
    new RiderBundledProductArtifact(DotCoverRiderPluginProduct.ProductTechnicalName, DotCoverRiderPluginProduct.ThisSubplatformName, DotCoverRiderPluginProduct.DotFilesFolder, true);
}
