// Stand-in for the host metadata reader's enum telling where debug data came from.
namespace JetBrains.Metadata.Debug
{
  public enum DebugDataOrigin
  {
    NONE,
    ORIGINAL,
    ORIGINAL_LINE_ONLY,
    DECOMPILED,
    ExternalReflector,
    OriginalAssembly,
    OriginalSymbolFile
  }
}
