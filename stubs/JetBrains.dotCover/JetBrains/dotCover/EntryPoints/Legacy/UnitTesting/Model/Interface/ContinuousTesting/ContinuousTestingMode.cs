// Stands in for the coverage engine's continuous testing mode: its id and name.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;

public sealed class ContinuousTestingMode
{
  public ContinuousTestingMode(string id, string presentableName)
  {
    Id = id;
    PresentableName = presentableName;
  }

  public string Id { get; }

  public string PresentableName { get; }
}
