/*
 * Registers a demand-created snapshot-converter component implementing ISnapshotTabName; it only
 * stores the lifetime it is constructed with and declares no other members.
 */
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.Sources;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Rider.ConverterComponents.Local
{
  [SnapshotConvertorComponent(Instantiation.DemandAnyThreadSafe)]
  public class SnapshotTitle : ISnapshotTabName
  {
    private readonly Lifetime myLifetime;

    public SnapshotTitle(Lifetime lifetime)
    {
      myLifetime = lifetime;
    }    
  }
}
