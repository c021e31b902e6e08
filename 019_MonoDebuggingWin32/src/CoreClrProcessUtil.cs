/*
 * Finds coreclr.dll inside a running process by enumerating the process's loaded modules and
 * checking each module's file path. On success it returns true along with the parsed path and the
 * module handle. A failed enumeration throws, and a module whose name can't be read is logged and
 * skipped.
 */
using System;
using System.Diagnostics;
using System.Text;
using JetBrains.Interop.WinApi;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32
{
  public static class CoreClrProcessUtil
  {
    private static readonly ILogger Log = Logger.GetLogger(typeof(CoreClrProcessUtil));

    public static unsafe bool TryLocateCoreClrModule(int procId, out FileSystemPath coreClrLocation, out void* coreClrModuleHandle)
    {
      coreClrLocation = FileSystemPath.Empty;
      coreClrModuleHandle = null;

      // Process.GetProcessById throws when no process has this id.
      var process = Process.GetProcessById(procId);

      var modulePointers = new void*[1000];
      // The byte size of the buffer is what the API receives, for example 8000 bytes for 1000
      // handles on a 64-bit process.
      var arraySizeInBytes = sizeof(void*) * modulePointers.Length;

      fixed (void** ptr = modulePointers)
      {
        uint modulesOutputSize;
        var enumResult = PsApiDll.EnumProcessModules(process.Handle.ToPointer(), ptr, (uint)arraySizeInBytes, &modulesOutputSize);
        if (HResultHelpers.GetExceptionIfFailed(enumResult, $"Failed to enumerate modules of process {procId}") is {} exception)
          throw exception;

        // The API reports bytes written, so dividing by the pointer size gives the handle count.
        var foundModuleCount = modulesOutputSize / sizeof(void*);
        for (var i = 0; i < foundModuleCount; i++)
        {
          var result = new StringBuilder(1000);

          if (((HResults)(int)PsApiDll.GetModuleFileNameExW(process.Handle.ToPointer(), ptr[i], result, (uint)result.Capacity)).FAILED())
          {
            Log.Warn($"Failed to get name of module index {i} of process {procId}");
            continue;
          }

          var modulePath = result.ToString();

          // Matching is by path suffix under the file system's string comparison, and the first
          // match ends the search.
          if (!modulePath.EndsWith("coreclr.dll", FileSystemDefinition.PathStringComparison))
            continue;

          coreClrModuleHandle = ptr[i];
          coreClrLocation = FileSystemPath.Parse(modulePath);
          return true;
        }
      }

      // With no match, the path stays empty and the handle stays null.
      return false;
    }
  }
}
