/*
 * A build step that emits an artifact declaring the product as bundled with Rider, assembled from
 * the constants in DPAInRiderProduct.
 */
using JetBrains.Application;
using JetBrains.Application.Environment;
using JetBrains.Build;
using JetBrains.DPA.Ide.RiderActivator.BuildScript;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.Rider.Backend.Install;
using JetBrains.Rider.Backend.Product;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.RiderActivator.Install;

public class AdvertiseRiderBundledPlugin
{
  /// <summary>
  /// Passes the technical name, the subplatform and the dot-files folder, in that order, plus a
  /// true flag.
  /// </summary>
  [BuildStep]
  public static RiderBundledProductArtifact ShipDPAWithRider() =>
    new(
      DPAInRiderProduct.ProductTechnicalName
      , DPAInRiderProduct.ShippedWithRiderSubplatform
      , DPAInRiderProduct.DotFilesFolder
      , true
      );
}
