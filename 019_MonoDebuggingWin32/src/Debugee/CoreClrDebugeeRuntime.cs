using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using Mono.Debugging.Debugee;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Win32.Debugee;

// Provides information about the .NET Core version of the Debuggee.
// This information can be retrieved from
// * The version in the assembly name of CorLib if it's .NET 5 or later.
// * SosHost - a ClrMD runtime object that represents the .NET Core runtime of the debuggee process.
//   Its code is available in https://github.com/microsoft/clrmd/blob/main/src/Microsoft.Diagnostics.Runtime/src/Interop/SOS.cs
//   We are using this implementation to find Debuggee runtime info based on the CLR install directory,
//   e.g., for the CLR path `/usr/share/dotnet/shared/Microsoft.NETCore.App/9.0.1/libSymbols.dylib`
//   the runtime is 9.0.1.
//   This approach is used for runtimes before .NET 5.
//
public class CoreClrDebugeeRuntime(
  [NotNull] CorDebuggerSession debuggerSession)
  : DebugeeRuntime, IDotNetCoreDebugeeRuntime {
  /// <summary>
  /// Both providers compute lazily, so creating them here queries nothing from the debuggee yet.
  /// </summary>
  private readonly FromAssemblyNameVersionProvider myFromAssemblyNameVersionProvider = new(debuggerSession);
  private readonly UsingSosVersionProvider myUsingSosVersionProvider = new(debuggerSession);

  protected override DebugeeRuntimeFlavour GetFlavour() {
    return DebugeeRuntimeFlavour.DotNetCore;
  }

  /// <remarks>
  /// Note: the version is not statically known at the moment this class is created,
  /// so this method should be called after the debuggee is up and running (at least, CorLib is known).
  /// </remarks>
  public Version? GetVersion() {
    // The assembly-name provider answers only for 5.0 and later. Older runtimes fall back to SOS,
    // which may still return null.
    return myFromAssemblyNameVersionProvider.GetVersion() ?? myUsingSosVersionProvider.GetVersion();
  }

  /// <summary>
  /// SOS is asked only when the assembly name cannot decide. For example, asking about 3.1 when
  /// CorLib reports 4.x gives Unknown from the name, so SOS answers.
  /// </summary>
  public TriState IsVersionAtLeast(int majorVersion, int? minorVersion = null) {
    var fromName = myFromAssemblyNameVersionProvider.IsVersionAtLeast(majorVersion, minorVersion);
    if (fromName == TriState.Unknown)
      return myUsingSosVersionProvider.IsVersionAtLeast(majorVersion, minorVersion);
    return fromName;
  }

  /// <summary>
  /// Uses the same fallback order as IsVersionAtLeast.
  /// </summary>
  public TriState IsVersionUpTo(int majorVersion, int? minorVersion = null) {
    var fromName = myFromAssemblyNameVersionProvider.IsVersionUpTo(majorVersion, minorVersion);
    if (fromName == TriState.Unknown)
      return myUsingSosVersionProvider.IsVersionUpTo(majorVersion, minorVersion);
    return fromName;
  }
}
