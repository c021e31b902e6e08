// Stands in for the utility library's process facts read from the system.
using System;
using System.Diagnostics;

namespace JetBrains.Util.Interop
{
  public static class ProcessUtil
  {
    /// <summary>The process's start time as a UTC file time.</summary>
    public static Result<ulong> GetProcessStartTimestamp(uint pid)
    {
      try
      {
        using var process = Process.GetProcessById((int)pid);
        return new Result<ulong>((ulong)process.StartTime.ToFileTimeUtc());
      }
      catch (Exception e) when (e is ArgumentException or InvalidOperationException or System.ComponentModel.Win32Exception)
      {
        return Result<ulong>.Fail($"No start time for process {pid}: {e.Message}");
      }
    }
  }
}
