/*
 * Runs the built worker as a child dotnet process for tests: Start launches it with redirected
 * output and a log folder, StartIdle keeps one waiting on a loopback socket, and Run waits for its
 * exit code and both outputs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace JetBrains.ClrStack.Worker.Tests;

/// <summary>Starts the built worker program with the dotnet host, as its launcher would.</summary>
internal static class WorkerRun
{
  public static Process Start(string args, IDictionary<string, string>? environment = null)
  {
    var startInfo = new ProcessStartInfo("dotnet")
    {
      Arguments = $"\"{typeof(ClrStackWorkerMain).Assembly.Location}\" {args}",
      RedirectStandardOutput = true,
      RedirectStandardError = true,
    };
    startInfo.Environment["CLR_STACK_WORKER_LOG_DIR"] = Path.Combine(Path.GetTempPath(), "ClrStackWorkerTestLogs");
    // Caller variables are applied after the log folder, so they can override it.
    foreach (var (key, value) in environment ?? new Dictionary<string, string>()) startInfo.Environment[key] = value;
    return Process.Start(startInfo)!;
  }

  /// <summary>A worker idle in worker mode on a socket that never speaks: a live .NET process to inspect.</summary>
  public static Process StartIdle(int parentPid)
  {
    var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    var process = Start($"--port {((IPEndPoint) listener.LocalEndpoint).Port} --parentPid {parentPid}");
    // Blocks until the worker connects, so the returned process has started; the pause then gives
    // it time to settle.
    listener.AcceptTcpClient();
    listener.Stop();
    Thread.Sleep(500);
    return process;
  }

  public static (int ExitCode, string Output, string Error) Run(string args, IDictionary<string, string>? environment = null)
  {
    using var process = Start(args, environment);
    // Standard error is read asynchronously while standard output is read to its end, so neither
    // pipe fills and stalls the child.
    var error = process.StandardError.ReadToEndAsync();
    var output = process.StandardOutput.ReadToEnd();
    process.WaitForExit();
    return (process.ExitCode, output, error.Result);
  }
}
