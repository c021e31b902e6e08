using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.Util;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// The .NET Framework runtimes a desktop session can debug: the version a program was built against, the versions
  /// installed here or loaded in a process (each a folder such as v4.0.30319 holding the runtime's library), and the
  /// debugging interface of a version.
  /// </summary>
  public static class CorDebugFactory
  {
    /// <summary>The libraries of the runtime: clr.dll from version 4, mscorwks.dll before.</summary>
    private static readonly string[] ourRuntimeLibraries = { "clr.dll", "mscorwks.dll" };

    /// <summary>The runtime version written in the program's metadata; throws for a file that is not a .NET program.</summary>
    public static string GetDebuggerVersionFromFile(FileSystemPath exePath)
    {
      using var stream = File.OpenRead(exePath.FullPath);
      using var peReader = new PEReader(stream);
      return peReader.GetMetadataReader().MetadataVersion;
    }

    /// <summary>The versions of the runtimes installed in the Windows folder for this process's bitness.</summary>
    public static IEnumerable<string> GetInstalledRuntimeVersions()
    {
      var windows = Environment.GetEnvironmentVariable("WINDIR");
      if (string.IsNullOrEmpty(windows)) return Array.Empty<string>();
      var framework = Path.Combine(windows, "Microsoft.NET", Environment.Is64BitProcess ? "Framework64" : "Framework");
      if (!Directory.Exists(framework)) return Array.Empty<string>();
      return Directory.GetDirectories(framework, "v*")
        .Where(folder => ourRuntimeLibraries.Any(library => File.Exists(Path.Combine(folder, library))))
        .Select(Path.GetFileName).ToList();
    }

    /// <summary>The versions of the runtimes loaded in the process, in their load order, with their libraries.</summary>
    public static IList<string> GetProcessLoadedRuntimeVersions(uint processId, out IList<string> runtimeLibraries)
    {
      using var process = Process.GetProcessById((int) processId);
      runtimeLibraries = process.Modules.Cast<ProcessModule>().Select(module => module.FileName)
        .Where(file => ourRuntimeLibraries.Contains(Path.GetFileName(file.Replace('\\', '/')), StringComparer.OrdinalIgnoreCase)).ToList();
      return runtimeLibraries.Select(file => Path.GetFileName(Path.GetDirectoryName(file.Replace('\\', '/')))).Distinct().ToList();
    }

    /// <summary>The debugging interface of the installed runtime of the version.</summary>
    public static ICorDebug CreateFromDebuggeeVersion(string debuggeeVersion) => ClrHosting.CreateCorDebug(debuggeeVersion);
  }
}
