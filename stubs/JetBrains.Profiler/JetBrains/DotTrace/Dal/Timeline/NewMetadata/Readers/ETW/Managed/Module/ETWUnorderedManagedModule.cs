// Stands in for the profiler's record of a managed module the runtime loaded: its index and where its data lies.
namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module
{
  public struct ETWUnorderedManagedModule
  {
    public uint Index;
    /// <summary>Position of the module's data in the module data section; 0 when there is none.</summary>
    public long Offset;

    public override string ToString() => $"module {Index} at {Offset}";
  }
}
