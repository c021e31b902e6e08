// Stand-in for the host's debug data of a module (read from its symbols or made by decompiling it) with where it came from.
namespace JetBrains.Metadata.Debug
{
  public class ExtendedDebugData
  {
    public ExtendedDebugData(DebugData debugData, DebugDataOrigin origin)
    {
      DebugData = debugData;
      Origin = origin;
    }

    public DebugData DebugData { get; }
    public DebugDataOrigin Origin { get; }
  }
}
