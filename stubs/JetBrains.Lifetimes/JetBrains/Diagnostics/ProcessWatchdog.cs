// Stands in for the diagnostics library's ProcessWatchdog: ends the current process when a watched process dies.
using System;
using System.Diagnostics;
using System.Threading;
using JetBrains.Lifetimes;

namespace JetBrains.Diagnostics
{
  public static class ProcessWatchdog
  {
    public class Options
    {
      public Options(int pid, Lifetime lifetime)
      {
        Pid = pid;
        Lifetime = lifetime;
      }

      public int Pid { get; }

      public Lifetime Lifetime { get; }

      public TimeSpan Delay { get; set; } = TimeSpan.FromSeconds(1);

      public Action KillCurrentProcess { get; set; } = () => Environment.Exit(1);
    }

    public static void StartWatchdogForPid(Options options)
    {
      var thread = new Thread(() =>
      {
        while (options.Lifetime.IsAlive)
        {
          if (!IsAlive(options.Pid))
          {
            Log.GetLog(typeof(ProcessWatchdog)).Warn($"Parent process {options.Pid} is not alive");
            options.KillCurrentProcess();
            return;
          }
          Thread.Sleep(options.Delay);
        }
      }) { IsBackground = true, Name = "ProcessWatchdog" };
      thread.Start();
    }

    private static bool IsAlive(int pid)
    {
      try
      {
        using var process = Process.GetProcessById(pid);
        return !process.HasExited;
      }
      catch (ArgumentException)
      {
        return false;
      }
    }
  }
}
