/*
 * Tests the worker's protocol mode with the test acting as the IDE side. It opens a socket server
 * and model on its own scheduler thread, then starts the worker with the server's port and this
 * process as parent. It calls CollectStackTraces on an idle target, fires Close, and expects exit
 * code 0 within ten seconds. A second test checks that a worker exits once its parent process is
 * killed.
 */
using System;
using System.Diagnostics;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.ClrStackWorker;

namespace JetBrains.ClrStack.Worker.Tests;

public class WorkerModeTests
{
  [Fact]
  public void ServesCollectStackTracesOverTheProtocolAndExitsOnClose()
  {
    using var target = WorkerRun.StartIdle(Environment.ProcessId);
    using var definition = new LifetimeDefinition();
    // The scheduler, socket server, protocol and model all share one lifetime, so disposing the
    // definition tears them down together.
    var scheduler = SingleThreadScheduler.RunOnSeparateThread(definition.Lifetime, "IDE");
    var server = new SocketWire.Server(definition.Lifetime, scheduler);
    var protocol = new Protocol("IDE", new Serializers(), new Identities(IdKind.Server), scheduler, server, definition.Lifetime);
    var model = new ClrStackWorkerModel(definition.Lifetime, protocol);
    using var worker = WorkerRun.Start($"--port {server.Port} --parentPid {Environment.ProcessId}");
    try
    {
      var result = model.CollectStackTraces.Start(definition.Lifetime, new CollectStackTracesArgs(target.Id, false, 30_000, false)).AsTask().Result;
      Assert.Null(result.ErrorMessage);
      Assert.True(result.Threads.Count + result.NumberOrWellKnownThreads > 0);

      model.Close.Fire();
      Assert.True(worker.WaitForExit(10_000));
      Assert.Equal(0, worker.ExitCode);
    }
    finally
    {
      target.Kill();
      // Close may already have ended the worker, so it is killed only if it is still running.
      if (!worker.HasExited) worker.Kill();
    }
  }

  [Fact]
  public void ExitsWhenParentProcessDies()
  {
    // Killing this sleep process must end the worker that names it as parent within ten seconds.
    using var parent = Process.Start("sleep", "30");
    using var worker = WorkerRun.StartIdle(parent.Id);
    parent.Kill();
    Assert.True(worker.WaitForExit(10_000));
  }
}
