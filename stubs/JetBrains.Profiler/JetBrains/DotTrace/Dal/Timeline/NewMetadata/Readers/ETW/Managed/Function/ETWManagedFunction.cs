// Stands in for the profiler's record of a managed method the runtime loaded: its module and token.
namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function
{
  public struct ETWManagedFunction
  {
    public ETWModuleUID ModuleUID;
    public ETWToken Token;

    public override string ToString() => $"module {ModuleUID.Index}, token 0x{Token.Value:X8}";
  }

  public struct ETWModuleUID
  {
    public uint Index;
  }

  public struct ETWToken
  {
    public uint Value;
  }
}
