/*
 * Finds a debugging library of the dump's build through the locator by name, timestamp and image
 * size, loads it, and frees it when the lifetime ends.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.StartInfos;

namespace Mono.Debugging.Win32.ClrDebugging
{
  /// <summary>Loads the runtime's debugging libraries of a dump's build, as the locator finds them, until the lifetime ends.</summary>
  public class DumpLibraryProvider : ICLRDebuggingLibraryProvider
  {
    private readonly DumpBinaryLocator myLocator;
    private readonly Lifetime myLifetime;

    public DumpLibraryProvider(DumpBinaryLocator locator, Lifetime lifetime)
    {
      myLocator = locator;
      myLifetime = lifetime;
    }

    public int ProvideLibrary(string fileName, uint timestamp, uint sizeOfImage, out IntPtr module)
    {
      module = IntPtr.Zero;
      var path = myLocator.TryFindBinary(fileName, (int) timestamp, (int) sizeOfImage);
      // A file the locator cannot find and a failed load both give E_FAIL with the module left
      // zero.
      if (path.IsEmpty || !NativeLibrary.TryLoad(path.FullPath, out module)) return (int) HResults.E_FAIL;
      // Copied to a local because the out parameter cannot be captured by the lambda.
      var loaded = module;
      myLifetime.OnTermination(() => NativeLibrary.Free(loaded));
      return 0;
    }
  }
}
