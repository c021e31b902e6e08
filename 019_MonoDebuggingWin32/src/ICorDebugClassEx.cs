using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  /// <summary>Class helpers over the CLR debugging API in their plain return form.</summary>
  public static class ICorDebugClassEx
  {
    /// <summary>The class's module; throws when the API cannot give it.</summary>
    public static ICorDebugModule GetModule([NotNull] this ICorDebugClass corClass)
    {
      corClass.GetModule(out var module).AssertSucceeded("class.GetModule()");
      return module;
    }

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
