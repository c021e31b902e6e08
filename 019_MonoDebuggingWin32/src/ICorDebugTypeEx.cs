using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugTypeEx
  {
    /// <summary>The type's element type; throws when the API cannot give it.</summary>
    public static CorElementType Type(this ICorDebugType type)
    {
      type.GetType(out var elementType).AssertSucceeded("type.GetType()");
      return elementType;
    }

    /// <summary>The type's class; throws when the API cannot give it.</summary>
    public static ICorDebugClass GetClass(this ICorDebugType type)
    {
      type.GetClass(out var corClass).AssertSucceeded("type.GetClass()");
      return corClass;
    }
  }
}
