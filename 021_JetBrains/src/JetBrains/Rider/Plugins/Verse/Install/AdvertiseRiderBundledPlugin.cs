/*
 * Build step that registers Verse as an optional product bundled with Rider. It reuses the
 * subplatform name and dotfiles folder defined by VerseInRiderProduct, so the bundled artifact and
 * the packaging entry stay aligned.
 */
using JetBrains.Build;
using JetBrains.Build.PackageBuilder.Artifacts;
using JetBrains.Application.BuildScript.Filesystem;
using JetBrains.Rider.Backend.Install;
using JetBrains.Rider.Plugins.Verse.BuildScript;
using JetBrains.Util;
using JetBrains.Util.Interop;


namespace JetBrains.Rider.Plugins.Verse.Install
{
  public static class AdvertiseRiderBundledPlugin
  {
    [BuildStep]
    public static RiderBundledProductArtifact ShipVerseWithRider()
      => new RiderBundledProductArtifact("Verse", VerseInRiderProduct.ThisSubplatformName, VerseInRiderProduct.DotFilesFolder, isRequired:false);
  }
}
