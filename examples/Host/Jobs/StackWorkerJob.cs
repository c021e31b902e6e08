// Plays the IDE's side of the stack worker: serves the protocol, starts the worker, asks it for a process's stacks.
using System;
using System.Diagnostics;
using System.IO;
using JetBrains.ClrStack.Worker;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.ClrStackWorker;

namespace Host.Jobs
{
  /// <summary>
  /// Runs the IDE side in-process and prints the threads and frames the worker returns, then closes
  /// the worker.
  /// </summary>
  public class StackWorkerJob : IHostJob
  {
    public string Name => "stack-worker";

    public string Usage => "<pid>: managed threads and frames of a .NET process, collected by the stack worker process";

    public int Run(string[] args)
    {
      // Exactly one argument is accepted: the integer pid of the process to inspect.
      if (args.Length != 1 || !int.TryParse(args[0], out var pid))
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var scheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "IDE protocol");
      // Its port is passed to the worker, which connects back to it.
      var server = new SocketWire.Server(lifetime, scheduler);
      var protocol = new Protocol("IDE", new Serializers(), new Identities(IdKind.Server), scheduler, server, lifetime);
      var model = new ClrStackWorkerModel(lifetime, protocol);

      // Runs the worker's assembly with dotnet, passing the port and this process's id.
      var startInfo = new ProcessStartInfo("dotnet", $"\"{typeof(ClrStackWorkerMain).Assembly.Location}\" --port {server.Port} --parentPid {Environment.ProcessId}");
      // The worker gets a log folder under the temp directory.
      startInfo.Environment["CLR_STACK_WORKER_LOG_DIR"] = Path.Combine(Path.GetTempPath(), "ClrStackWorkerLogs");
      using var worker = Process.Start(startInfo)!;
      Console.WriteLine($"Worker {worker.Id} started, protocol server on 127.0.0.1:{server.Port}");

      // Blocks the main thread until the worker answers; the protocol itself runs on the scheduler
      // thread.
      var result = model.CollectStackTraces.Start(lifetime, new CollectStackTracesArgs(pid, false, 60_000, false)).AsTask().Result;
      if (result.ErrorMessage != null) Console.WriteLine($"Error: {result.ErrorMessage}");
      Console.WriteLine($"{result.Threads.Count} threads, {result.NumberOrWellKnownThreads} well known, " +
                        $"{result.NumberOfThreadsWithoutFrames} without frames, {result.NumberOfThreadsWithDamagedFramePointers} with damaged frame pointers");
      foreach (var thread in result.Threads)
      {
        Console.WriteLine($"Thread #{thread.Id}:");
        foreach (var frame in thread.Frames) Console.WriteLine($"\tat {frame}");
      }

      // Close asks the worker to stop; after 10 s without exit, the code is printed as -1.
      model.Close.Fire();
      worker.WaitForExit(10_000);
      Console.WriteLine($"Worker exited: {worker.HasExited}, code {(worker.HasExited ? worker.ExitCode : -1)}");
      // Exit code 3 marks a reported error, even when threads were printed.
      return result.ErrorMessage == null ? 0 : 3;
    }
  }
}
