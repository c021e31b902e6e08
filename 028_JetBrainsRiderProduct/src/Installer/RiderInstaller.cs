using JetBrains.Build;
using JetBrains.Util.Storage;

namespace JetBrains.Rider.Product.Installer
{
  /// <summary>
  /// What the IDE's installer is made of.
  /// </summary>
  public static class RiderInstaller
  {
    /// <summary>
    /// One archive that goes into the installer.
    /// </summary>
    [BuildArtifact(Cardinality.Multiple)]
    public class RiderArtifact
    {
      public RiderArtifact(ImmutableFileItem archive) => Archive = archive;

      public ImmutableFileItem Archive { get; }
    }
  }
}
