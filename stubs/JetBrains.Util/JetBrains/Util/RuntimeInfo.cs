// Stands in for the utility library's facts about the running system.
using System;

namespace JetBrains.Util
{
  public static class RuntimeInfo
  {
    public static bool IsRunningUnderWindows => System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows);
  }
}
