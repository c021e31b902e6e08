using JetBrains.Annotations;
using Mono.Debugging.Debugee;

namespace Mono.Debugging.Win32.Debugee;

// Provides information about the .NET Framework debuggee runtime.
public class DesktopClrDebugeeRuntime : DebugeeRuntime {
  /// <summary>
  /// This type reports only the flavour. It has no version logic.
  /// </summary>
  protected override DebugeeRuntimeFlavour GetFlavour() {
    return DebugeeRuntimeFlavour.DotNetFramework;
  }
}
