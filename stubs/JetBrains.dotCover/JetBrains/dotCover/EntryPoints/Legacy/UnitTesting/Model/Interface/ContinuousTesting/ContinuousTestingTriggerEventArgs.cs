// Stands in for the coverage engine's continuous testing trigger: its cause and whether a build goes first.

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;

public sealed class ContinuousTestingTriggerEventArgs
{
  private ContinuousTestingTriggerEventArgs(ContinuousTestingTriggerType type, bool build)
  {
    Type = type;
    Build = build;
  }

  public static ContinuousTestingTriggerEventArgs WithBuild(ContinuousTestingTriggerType type) => new(type, true);

  public ContinuousTestingTriggerType Type { get; }

  public bool Build { get; }
}
