using System;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.Utils;

public static unsafe class ICorDebugValueEx
{
  /// <summary>A strong handle to the heap value, which keeps it alive and valid across continues until disposed.</summary>
  public static ICorDebugHandleValue GetStrongHandleValue(this ICorDebugValue value)
  {
    value.QueryInterface<ICorDebugHeapValue2>().CreateHandle(CorDebugHandleType.HANDLE_STRONG, out var handle)
      .AssertSucceeded("Could not create a strong handle for the value.");
    return handle;
  }

  /// <summary>
  /// Writes the value into the target's storage: a reference as the address it holds, any other value as its bytes.
  /// With <paramref name="checkSize"/>, values of different sizes are refused; without, the source's bytes are written.
  /// </summary>
  public static void CopyTo(this ICorDebugValue source, ICorDebugValue target, bool checkSize = true)
  {
    if (target.QI<ICorDebugReferenceValue>() is { } targetReference)
    {
      source.QueryInterface<ICorDebugReferenceValue>().GetValue(out var address).AssertSucceeded("Could not read the reference.");
      targetReference.SetValue(address).AssertSucceeded("Could not write the reference.");
      return;
    }
    source.GetSize(out var size).AssertSucceeded("Could not read the value's size.");
    target.GetSize(out var targetSize).AssertSucceeded("Could not read the target's size.");
    if (checkSize && size != targetSize)
      throw new InvalidOperationException($"The value's size {size} differs from the target's {targetSize}.");
    var buffer = Marshal.AllocHGlobal((int) Math.Max(size, targetSize));
    try
    {
      new Span<byte>((void*) buffer, (int) Math.Max(size, targetSize)).Clear();
      source.QueryInterface<ICorDebugGenericValue>().GetValue(buffer).AssertSucceeded("Could not read the value.");
      target.QueryInterface<ICorDebugGenericValue>().SetValue(buffer).AssertSucceeded("Could not write the value.");
    }
    finally
    {
      Marshal.FreeHGlobal(buffer);
    }
  }
}
