// Stands in for the profiler's record of where a loaded method's native code lies and its call-tree node.
namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function
{
  public struct ETWManagedFunctionResolveData
  {
    public ulong StartAddress;
    public uint Size;
    public uint CallTreeOffset;

    public override string ToString() => $"0x{StartAddress:X}+{Size}, node {CallTreeOffset}";
  }
}
