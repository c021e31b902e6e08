// Stands in for the profiler libraries' process monitor: a process's CPU usage (percent of all cores since the last reading) and private memory.
using System;
using System.Diagnostics;

namespace JetBrains.Common.Util.ProcessMonitor
{
  public class ProcessMonitor
  {
    private readonly Process myProcess;
    private TimeSpan myLastCpu;
    private DateTime myLastTime;

    public ProcessMonitor(int processId)
    {
      myProcess = Process.GetProcessById(processId);
      myLastCpu = myProcess.TotalProcessorTime;
      myLastTime = DateTime.UtcNow;
    }

    public double CpuUsage
    {
      get
      {
        myProcess.Refresh();
        var cpu = myProcess.TotalProcessorTime;
        var now = DateTime.UtcNow;
        var wall = (now - myLastTime).TotalMilliseconds * Environment.ProcessorCount;
        var usage = wall > 0 ? (cpu - myLastCpu).TotalMilliseconds * 100 / wall : 0;
        myLastCpu = cpu;
        myLastTime = now;
        return usage;
      }
    }

    public long PrivateMemory
    {
      get
      {
        myProcess.Refresh();
        return myProcess.PrivateMemorySize64 != 0 ? myProcess.PrivateMemorySize64 : myProcess.WorkingSet64;
      }
    }
  }
}
