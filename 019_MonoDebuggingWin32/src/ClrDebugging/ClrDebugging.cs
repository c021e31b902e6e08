using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.ClrDebugging
{
  /// <summary>Opens a runtime found in a target, such as a dump, as a debuggee process, through the debugging interface its factory gives.</summary>
  public class ClrDebugging
  {
    private readonly DesktopClrDebuggingFactory myFactory;

    public ClrDebugging(DesktopClrDebuggingFactory factory)
    {
      myFactory = factory;
    }

    /// <summary>The process of the runtime whose library is loaded at the address; throws when the interface refuses it.</summary>
    public ICorDebugProcess OpenVirtualProcess(ulong runtimeModuleBase, ICorDebugDataTarget dataTarget, ICLRDebuggingLibraryProvider libraryProvider, Version runtimeVersion)
    {
      myFactory.Create().OpenVirtualProcess(runtimeModuleBase, dataTarget, libraryProvider, runtimeVersion, out var process, out _)
        .AssertSucceeded($"Could not open the runtime {runtimeVersion} at 0x{runtimeModuleBase:X}");
      return process;
    }
  }
}
