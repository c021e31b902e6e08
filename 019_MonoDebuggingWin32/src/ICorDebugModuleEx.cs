using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugModuleEx
  {
    /// <summary>The module's name (its file path, or the name of a module with no file); null when the API cannot give it.</summary>
    public static string GetNameSafe(this ICorDebugModule module)
    {
      if (module.GetName(0, out var length, null) < 0 || length == 0)
        return null;
      var name = new char[length];
      if (module.GetName(length, out length, name) < 0)
        return null;
      // The length counts the terminating zero.
      return new string(name, 0, (int) length - 1);
    }

    /// <summary>Marks all the module's code as user code or not (Just My Code); throws when the API refuses.</summary>
    public static void SetJustMyCode(this ICorDebugModule module, bool isJustMyCode) =>
      module.QueryInterface<ICorDebugModule2>().SetJMCStatus(isJustMyCode.ToInt(), 0, null).AssertSucceeded("module.SetJMCStatus()");

    /// <summary>The module's assembly; throws when the API cannot give it.</summary>
    public static ICorDebugAssembly GetAssembly(this ICorDebugModule module)
    {
      module.GetAssembly(out var assembly).AssertSucceeded("module.GetAssembly()");
      return assembly;
    }

    /// <summary>The module's metadata as the interface <typeparamref name="T"/>; throws when the API cannot give it.</summary>
    public static T GetMetadataInterface<T>(this ICorDebugModule module) where T : class
    {
      var riid = typeof(T).GUID;
      module.GetMetaDataInterface(ref riid, out var metadata).AssertSucceeded("module.GetMetaDataInterface()");
      return (T) metadata;
    }

    /// <summary>The function of a method definition token in the module; throws when the API cannot give it.</summary>
    public static ICorDebugFunction GetFunctionFromToken(this ICorDebugModule module, uint methodToken)
    {
      module.GetFunctionFromToken(methodToken, out var function).AssertSucceeded($"module.GetFunctionFromToken(0x{methodToken:X8})");
      return function;
    }
  }
}
