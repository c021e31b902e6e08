using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugAppDomainEx
  {
    /// <summary>The domain's id; throws when the API cannot give it.</summary>
    public static uint GetID(this ICorDebugAppDomain appDomain)
    {
      appDomain.GetID(out var id).AssertSucceeded("appDomain.GetID()");
      return id;
    }

    /// <summary>The domain's name; throws when the API cannot give it.</summary>
    public static string GetName(this ICorDebugAppDomain appDomain)
    {
      appDomain.GetName(0, out var length, null).AssertSucceeded("appDomain.GetName()");
      var name = new char[length];
      appDomain.GetName(length, out length, name).AssertSucceeded("appDomain.GetName()");
      // The length counts the terminating zero.
      return new string(name, 0, (int) length - 1);
    }
  }
}
