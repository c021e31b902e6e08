// Stands in for the profiler's record of a managed module's data: the path of its IL image.
namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module
{
  public struct ETWManagedModuleData
  {
    public string ILPath;

    public override string ToString() => ILPath;
  }
}
