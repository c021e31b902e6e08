using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static unsafe class ICorDebugGenericValueEx
  {
    /// <summary>The primitive value as a boxed .NET value of its element type; other values as their bytes.</summary>
    public static object GetValue(this ICorDebugGenericValue value) => ToPrimitive(value.Type(), value.GetBytes());

    /// <summary>The primitive of the element type read from its bytes, boxed; other types give their bytes.</summary>
    public static object ToPrimitive(CorElementType type, byte[] bytes)
    {
      switch (type)
      {
        case CorElementType.Boolean or CorElementType.ELEMENT_TYPE_BOOLEAN: return bytes[0] != 0;
        case CorElementType.Char or CorElementType.ELEMENT_TYPE_CHAR: return BitConverter.ToChar(bytes, 0);
        case CorElementType.I1 or CorElementType.ELEMENT_TYPE_I1: return (sbyte) bytes[0];
        case CorElementType.U1 or CorElementType.ELEMENT_TYPE_U1: return bytes[0];
        case CorElementType.I2 or CorElementType.ELEMENT_TYPE_I2: return BitConverter.ToInt16(bytes, 0);
        case CorElementType.U2 or CorElementType.ELEMENT_TYPE_U2: return BitConverter.ToUInt16(bytes, 0);
        case CorElementType.I4 or CorElementType.ELEMENT_TYPE_I4: return BitConverter.ToInt32(bytes, 0);
        case CorElementType.U4 or CorElementType.ELEMENT_TYPE_U4: return BitConverter.ToUInt32(bytes, 0);
        case CorElementType.I8 or CorElementType.ELEMENT_TYPE_I8: return BitConverter.ToInt64(bytes, 0);
        case CorElementType.U8 or CorElementType.ELEMENT_TYPE_U8: return BitConverter.ToUInt64(bytes, 0);
        case CorElementType.R4 or CorElementType.ELEMENT_TYPE_R4: return BitConverter.ToSingle(bytes, 0);
        case CorElementType.R8 or CorElementType.ELEMENT_TYPE_R8: return BitConverter.ToDouble(bytes, 0);
        case CorElementType.I or CorElementType.ELEMENT_TYPE_I: return (IntPtr) (bytes.Length == 8 ? BitConverter.ToInt64(bytes, 0) : BitConverter.ToInt32(bytes, 0));
        case CorElementType.U or CorElementType.ELEMENT_TYPE_U: return (UIntPtr) (bytes.Length == 8 ? BitConverter.ToUInt64(bytes, 0) : BitConverter.ToUInt32(bytes, 0));
        default: return bytes;
      }
    }

    /// <summary>The value's bytes as the debuggee holds them.</summary>
    public static byte[] GetBytes(this ICorDebugGenericValue value)
    {
      value.GetSize(out var size).AssertSucceeded("value.GetSize()");
      var bytes = new byte[size];
      fixed (byte* buffer = bytes)
        value.GetValue((IntPtr) buffer).AssertSucceeded("value.GetValue()");
      return bytes;
    }

    /// <summary>Writes the bytes into the value's storage (as many as the value holds).</summary>
    public static void SetBytes(this ICorDebugGenericValue value, byte[] bytes)
    {
      fixed (byte* buffer = bytes)
        value.SetValue((IntPtr) buffer).AssertSucceeded("value.SetValue()");
    }
  }
}
