/*
 * Answers which runtime the debuggee uses by testing flags from GetFlavour, and compares versions.
 * IsDotNetCoreAtLeast and IsDotNetCoreUpTo take the answer from the runtime when it implements
 * IDotNetCoreDebugeeRuntime, and return TriState.True otherwise.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.DataStructures;

namespace Mono.Debugging.Debugee
{
  public abstract class DebugeeRuntime
  {
    protected abstract DebugeeRuntimeFlavour GetFlavour();

    // flavour checks
    public bool IsDotNetFramework() => GetFlavour().Has(DebugeeRuntimeFlavour.DotNetFramework);
    public bool IsDotNetCore() => GetFlavour().Has(DebugeeRuntimeFlavour.DotNetCore);
    public bool IsMono() => GetFlavour().Has(DebugeeRuntimeFlavour.Mono);
    public bool IsWasm() => GetFlavour().Has(DebugeeRuntimeFlavour.Wasm);
    public bool IsIl2Cpp() => GetFlavour().Has(DebugeeRuntimeFlavour.Il2Cpp);
  }

  public static class DebugeeRuntimeEx
  {
    /// <summary>
    /// Checks if debugee is .NET Core and it satisfies restrictions or assumes true;
    /// </summary>
    public static TriState IsDotNetCoreAtLeast([NotNull] this DebugeeRuntime runtime, int majorVersion, int? minorVersion = null) =>
      runtime.AsDotNetCore()?.IsVersionAtLeast(majorVersion, minorVersion) ?? TriState.True;

    /// <summary>
    /// Checks if debugee is .NET Core and it satisfies restrictions or assumes true;
    /// </summary>
    public static TriState IsDotNetCoreUpTo([NotNull] this DebugeeRuntime runtime, int majorVersion, int? minorVersion = null) =>
      runtime.AsDotNetCore()?.IsVersionUpTo(majorVersion, minorVersion) ?? TriState.True;

    [CanBeNull]
    static IDotNetCoreDebugeeRuntime AsDotNetCore([NotNull] this DebugeeRuntime runtime) => runtime as IDotNetCoreDebugeeRuntime;
    
    /// <summary>
    /// Compares majors first and looks at minors only when the majors are equal; a null minor
    /// accepts any minor. E.g. 3.1 is at least (3, 1) and (2, 5), but not (3, 2).
    /// </summary>
    public static bool AtLeast([NotNull] this Version version, int majorVersion, int? minorVersion = null)
    {
      if (version.Major != majorVersion)
        return version.Major > majorVersion;

      return !minorVersion.HasValue || version.Minor >= minorVersion.Value;
    }

    public static bool UpTo([NotNull] this Version version, int majorVersion, int? minorVersion = null)
    {
      // Mirror of AtLeast: e.g. 3.1 is up to (3) and (4, 0), but not (3, 0).
      if (version.Major != majorVersion)
        return version.Major < majorVersion;

      return !minorVersion.HasValue || version.Minor <= minorVersion.Value;
    }
  }
}
