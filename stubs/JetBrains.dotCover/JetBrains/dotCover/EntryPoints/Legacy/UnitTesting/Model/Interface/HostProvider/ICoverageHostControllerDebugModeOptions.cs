// Stands in for the coverage engine's debug options of covered test runs.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.HostProvider;

public interface ICoverageHostControllerDebugModeOptions
{
  bool KeepIntermediateData { get; }
}
