// Stands in for the utility library's reader of another process's environment: on Linux it reads /proc/<pid>/environ.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace JetBrains.Util.Interop
{
  public static class EnvironmentVariablesHelper
  {
    public static IDictionary GetEnvironmentVariables(Process process)
    {
      if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
        throw new PlatformNotSupportedException("Reading another process's environment is done on Linux only here");
      var variables = new Hashtable();
      foreach (var entry in File.ReadAllText($"/proc/{process.Id}/environ").Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
      {
        var separator = entry.IndexOf('=');
        if (separator > 0)
          variables[entry.Substring(0, separator)] = entry.Substring(separator + 1);
      }

      return variables;
    }
  }
}
