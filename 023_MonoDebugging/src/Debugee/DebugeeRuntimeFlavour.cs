using JetBrains.Annotations;
using JetBrains.Util.DataStructures;
using System;

namespace Mono.Debugging.Debugee
{
  /// <summary>
  /// Flags, so a value can combine runtimes; every member is a separate power of two.
  /// </summary>
  [Flags]
  public enum DebugeeRuntimeFlavour
  {
    DotNetFramework = 1,
    DotNetCore = 2,
    Mono = 4,
    Wasm = 8,
    Il2Cpp = 16
  }
  
  public interface IDotNetCoreDebugeeRuntime
  {
    [CanBeNull]
    Version GetVersion();

    /// <summary>
    /// TriState lets the answer be unknown when the version cannot be read.
    /// </summary>
    TriState IsVersionAtLeast(int majorVersion, int? minorVersion = default);

    /// <summary>
    /// Useful for determining version guesses. Note that passing major version only means ANY minor version is ok.
    /// </summary>
    TriState IsVersionUpTo(int majorVersion, int? minorVersion = default);
  }
}
