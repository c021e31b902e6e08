using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugAssemblyEx
  {
    /// <summary>The assembly's application domain; throws when the API cannot give it.</summary>
    public static ICorDebugAppDomain GetAppDomain(this ICorDebugAssembly assembly)
    {
      assembly.GetAppDomain(out var appDomain).AssertSucceeded("assembly.GetAppDomain()");
      return appDomain;
    }

    /// <summary>The assembly's name (its file path); throws when the API cannot give it.</summary>
    public static string GetName(this ICorDebugAssembly assembly)
    {
      assembly.GetName(0, out var length, null).AssertSucceeded("assembly.GetName()");
      var name = new char[length];
      assembly.GetName(length, out length, name).AssertSucceeded("assembly.GetName()");
      // The length counts the terminating zero.
      return new string(name, 0, Math.Max(0, (int) length - 1));
    }
  }
}
