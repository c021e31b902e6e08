using JetBrains.Debugger.CorApi.ComInterop;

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
  }
}
