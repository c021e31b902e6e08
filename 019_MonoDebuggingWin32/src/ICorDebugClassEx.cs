using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugClassEx
  {
    /// <summary>The class closed over the type arguments (its outer types' first); throws when the API cannot give it.</summary>
    public static ICorDebugType GetParameterizedType(this ICorDebugClass cls, CorElementType elementType, ICorDebugType[] typeArguments)
    {
      cls.QueryInterface<ICorDebugClass2>()
        .GetParameterizedType(elementType, (uint) typeArguments.Length, typeArguments, out var type)
        .AssertSucceeded("class.GetParameterizedType()");
      return type;
    }
  }
}
