// Stands in for the coverage engine's default debug options: intermediate data is not kept.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.HostProvider;

public class DefaultCoverageHostControllerDebugModeOptions : ICoverageHostControllerDebugModeOptions
{
  public bool KeepIntermediateData => false;
}
