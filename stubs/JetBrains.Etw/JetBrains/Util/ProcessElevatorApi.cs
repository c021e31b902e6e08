// Stands in for the host's process elevator (the Windows elevation host that starts the ETW collector); no such host runs here.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Util
{
  public class ProcessElevatorApi
  {
    public enum HostLaunchMode { Default, AlwaysElevate }

    public enum HostDeleteOptions { None }

    public enum DiagnosticFileSource { Unknown, Collector }

    public enum DiagnosticFileType { Log, Stat }

    public class CancelledByUserException : Exception
    {
    }

    public sealed record HostDirectories(FileSystemPath Directory, string Prefix, uint Pid);

    private ProcessElevatorApi()
    {
    }

    public string Connection => throw new PlatformNotSupportedException("No elevation host on this machine");

    /// <summary>No elevation host is ever running here.</summary>
    public static bool IsCompatibleElevationHostRunning() => false;

    public static ProcessElevatorApi Create(Lifetime lifetime, Action<string, uint> onError, bool isHost, HostLaunchMode launchMode,
      HostDeleteOptions deleteOptions, bool tryWaitHostExit, FileSystemPath controllerPath, string hostName = null, FileSystemPath logDirectory = null) =>
      throw new PlatformNotSupportedException("No elevation host on this machine");

    public void ElevateProcess(FileSystemPath path, string commandLine, string processDescription, string errorDescription, int timeoutMsec) =>
      throw new PlatformNotSupportedException("No elevation host on this machine");

    public HostDirectories GetHostDirectories(FileSystemPath logDir, DiagnosticFileSource source, DiagnosticFileType type, uint pid, uint count) =>
      new(FileSystemPath.Empty, "", pid);
  }
}
