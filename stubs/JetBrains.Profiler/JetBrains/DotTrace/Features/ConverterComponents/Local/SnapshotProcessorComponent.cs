// Stands in for the profiler libraries' converter component that processes an opened snapshot; the engine fills its pipe.
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Features.ConverterComponents.Local;

[SnapshotConvertorComponent]
public class SnapshotProcessorComponent
{
  public SnapshotProcessorComponent(Lifetime lifetime) => ProcessingPipe = new ProcessingPipe(lifetime);

  public ProcessingPipe ProcessingPipe { get; }
}
