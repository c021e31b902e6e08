using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.HeapView
{
  /// <summary>
  /// Locates heap values: a reference-typed slot holds a pointer to the object, which is followed.
  /// </summary>
  public static class HeapViewUtil
  {
    public static ulong GetExactAddress(ulong address, CorElementType slotType, [NotNull] ICorDebugProcess5 process)
    {
      if (!CorMetadataUtil.IsReferenceLike(slotType))
        return address;
      var buffer = new byte[sizeof(ulong)];
      HResultsEx.AssertSucceeded(process.QIStrong<ICorDebugProcess>().ReadMemory(address, (uint) buffer.Length, buffer, out _), "ReadMemory");
      return BitConverter.ToUInt64(buffer, 0);
    }

    /// <summary>
    /// The type of the object a reference-typed slot points at; the slot's own type when it holds a
    /// value, is null or the runtime cannot tell.
    /// </summary>
    public static (CorElementType, COR_TYPEID) TryGetExactObjectInfo(CorElementType slotType, COR_TYPEID slotTypeId,
      ulong exactAddress, [NotNull] ICorDebugProcess5 process)
    {
      if (!CorMetadataUtil.IsReferenceLike(slotType) || exactAddress == 0
          || process.GetTypeID(exactAddress, out var typeId).FAILED()
          || process.GetTypeLayout(typeId, out var layout).FAILED())
        return (slotType, slotTypeId);
      return (layout.type, typeId);
    }
  }
}
