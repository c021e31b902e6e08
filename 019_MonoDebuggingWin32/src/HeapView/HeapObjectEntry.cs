using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Win32.HeapView
{
  /// <summary>An object found on the debuggee's GC heap, with its runtime type and that type's metadata.</summary>
  public struct HeapObjectEntry
  {
    public COR_HEAPOBJECT Object;

    public ICorDebugType CorDebugType;

    public IMetadataTypeLite MetadataType;
  }
}
