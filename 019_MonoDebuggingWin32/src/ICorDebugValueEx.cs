using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugValueEx
  {
    /// <summary>The value's element type; throws when the API cannot give it.</summary>
    public static CorElementType Type(this ICorDebugValue value)
    {
      value.GetType(out var elementType).AssertSucceeded("value.GetType()");
      return elementType;
    }

    /// <summary>Whether the value is of type void (what a void method returns).</summary>
    public static bool IsVoid(this ICorDebugValue value) => value.Type() is CorElementType.Void or CorElementType.ELEMENT_TYPE_VOID;

    /// <summary>Whether the reference is null; throws when the API cannot tell.</summary>
    /// <summary>The string's characters; throws when the API cannot read them.</summary>
    public static string GetText(this ICorDebugStringValue value)
    {
      value.GetLength(out var length).AssertSucceeded("string.GetLength()");
      var buffer = new char[length];
      value.GetString(length, out var fetched, buffer).AssertSucceeded("string.GetString()");
      return new string(buffer, 0, (int) fetched);
    }

    /// <summary>The value the reference points to; throws when the API cannot give it.</summary>
    public static ICorDebugValue Dereference(this ICorDebugReferenceValue reference)
    {
      reference.Dereference(out var value).AssertSucceeded("reference.Dereference()");
      return value;
    }

    public static bool IsNull(this ICorDebugReferenceValue reference)
    {
      reference.IsNull(out var isNull).AssertSucceeded("reference.IsNull()");
      return isNull != 0;
    }

    /// <summary>The value's address in the debuggee; throws when the API cannot give it.</summary>
    public static ulong GetAddress(this ICorDebugValue value)
    {
      value.GetAddress(out var address).AssertSucceeded("value.GetAddress()");
      return address;
    }

    /// <summary>The value behind references and boxes: a reference dereferenced, a boxed value's object; a null reference stays as it is.</summary>
    public static ICorDebugValue Unwrap(this ICorDebugValue value)
    {
      while (true)
      {
        if (value.QI<ICorDebugReferenceValue>() is { } reference)
        {
          if (reference.IsNull(out var isNull) >= 0 && isNull != 0)
            return value;
          value = reference.Dereference();
        }
        else if (value.QI<ICorDebugBoxValue>() is { } box)
        {
          box.GetObject(out var boxed).AssertSucceeded("box.GetObject()");
          return boxed;
        }
        else
          return value;
      }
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
      var bytes = source.QueryInterface<ICorDebugGenericValue>().GetBytes();
      Array.Resize(ref bytes, (int) Math.Max(size, targetSize));
      target.QueryInterface<ICorDebugGenericValue>().SetBytes(bytes);
    }
  }
}
