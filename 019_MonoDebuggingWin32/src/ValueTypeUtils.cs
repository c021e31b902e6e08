using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Reads a primitive of the given element type from the debuggee's memory.
  /// </summary>
  public static class ValueTypeUtils
  {
    [NotNull]
    public static object GetValueByAddress([NotNull] ICorDebugProcess process, CorElementType elementType, ulong address)
    {
      var size = elementType switch
      {
        CorElementType.ELEMENT_TYPE_BOOLEAN or CorElementType.ELEMENT_TYPE_I1 or CorElementType.ELEMENT_TYPE_U1 => 1,
        CorElementType.ELEMENT_TYPE_CHAR or CorElementType.ELEMENT_TYPE_I2 or CorElementType.ELEMENT_TYPE_U2 => 2,
        CorElementType.ELEMENT_TYPE_I4 or CorElementType.ELEMENT_TYPE_U4 or CorElementType.ELEMENT_TYPE_R4 => 4,
        CorElementType.ELEMENT_TYPE_I8 or CorElementType.ELEMENT_TYPE_U8 or CorElementType.ELEMENT_TYPE_R8
          or CorElementType.ELEMENT_TYPE_I or CorElementType.ELEMENT_TYPE_U => 8,
        _ => throw new NotSupportedException($"{elementType} is not a primitive")
      };
      var bytes = new byte[size];
      HResultsEx.AssertSucceeded(process.ReadMemory(address, (uint) size, bytes, out _), "ReadMemory");
      return ICorDebugGenericValueEx.ToPrimitive(elementType, bytes);
    }
  }
}
