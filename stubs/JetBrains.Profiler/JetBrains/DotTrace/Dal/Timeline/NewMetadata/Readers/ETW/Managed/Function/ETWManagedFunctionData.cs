// Stands in for the profiler's record of a loaded method's names.
namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function
{
  public struct ETWManagedFunctionData
  {
    public string NamespaceWithClass;
    public string Method;
    public string Signature;

    public override string ToString() => $"{NamespaceWithClass}.{Method}{Signature}";
  }
}
