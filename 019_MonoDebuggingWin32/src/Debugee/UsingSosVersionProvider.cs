/*
 * Derives the debuggee runtime version from the directory that holds the runtime module reported
 * by ClrMD through the session's SOS host. The last directory name is read as the version. The
 * lookup runs once, on the first query. A missing runtime or an unparsable name caches null, and
 * the comparison methods then answer Unknown.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using Mono.Debugging.Debugee;
using Microsoft.Diagnostics.Runtime;

namespace Mono.Debugging.Win32.Debugee;

internal class UsingSosVersionProvider {
  private readonly CorDebuggerSession myDebuggerSession;
  private readonly Lazy<Version?> myVersion;
  private readonly ILogger myLogger = Logger.GetLogger<UsingSosVersionProvider>();

  public UsingSosVersionProvider([NotNull] CorDebuggerSession corDebuggerSession) {
    myDebuggerSession = corDebuggerSession;
    myVersion = new Lazy<Version?>(RetrieveVersion);
  }

  [CanBeNull]
  public Version? GetVersion() => myVersion.Value;

  [CanBeNull]
  private Version? RetrieveVersion() {
    // The instance is temporal; not keeping a reference of it to let it call Dispose on finalization
    var runtime = myDebuggerSession.SosHost.GetRuntime();
    // The Lazy keeps this null, so a runtime that is not available at the first query stays
    // unknown for the session.
    if (runtime == null)
      return null;
    var version = GetDotNetCoreVersion(runtime.ClrInfo);
    myLogger.Info($"Debugee .NET version determined using SOS: {version}");
    return version;
  }

  public TriState IsVersionAtLeast(int majorVersion, int? minorVersion = null) {
    var version = GetVersion();
    if (version is null)
      return TriState.Unknown;
    return version.AtLeast(majorVersion, minorVersion) ? TriState.Yes : TriState.No;
  }

  public TriState IsVersionUpTo(int majorVersion, int? minorVersion = null) {
    var version = GetVersion();
    if (version is null)
      return TriState.Unknown;
    return version.UpTo(majorVersion, minorVersion) ? TriState.Yes : TriState.No;
  }

  [CanBeNull]
  private static Version GetDotNetCoreVersion([NotNull] ClrInfo clrInfo) {
    // DisplayVersion is not useful - it always returns lowest supported version
    var directory = FileSystemPath.TryParse(clrInfo.ModuleInfo.FileName).Directory.PathWithCurrentPlatformSeparators();

    var lastSlashPos = directory.LastIndexOf(FileSystemDefinition.GetPathSeparator(InteractionContext.SolutionContext), StringComparison.Ordinal);
    // A directory without a separator gives null.
    if (lastSlashPos == -1 || lastSlashPos >= directory.Length)
      return null;
    // The text after the last separator, e.g. "3.1.2".
    var version = directory.Substring(lastSlashPos + 1);

    // Plain versions such as "3.1.2" parse directly; the token fallback below handles names that
    // Version rejects.
    if (Version.TryParse(version, out var v))
      return v;
    // For example, "3.0.0-preview8" splits into "3", "0", "0-preview8"; the third token is not an
    // integer, so the result is 3.0.
    var tokens = version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
    // A first token that is not a number, e.g. "shared", gives null.
    if (tokens.Length < 1 || !int.TryParse(tokens[0], out var major))
      return null;
    if (tokens.Length < 2 || !int.TryParse(tokens[1], out var minor))
      return new Version(major, 0);
    if (tokens.Length < 3 || !int.TryParse(tokens[2], out var build))
      return new Version(major, minor);
    if (tokens.Length < 4 || !int.TryParse(tokens[3], out var rev))
      return new Version(major, minor, build);
    return new Version(major, minor, build, rev);
  }
}
