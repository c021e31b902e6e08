/*
 * Runs the worker in execute mode against a live idle process and checks three outputs: text on
 * standard output, the same text in a --save-to file, and a binary result read back with the
 * protocol serializers. The binary result is written to a path named by an environment variable.
 * The other tests check exit code 3 with a message when the pid holds no CLR. They also check exit
 * code 1 and help text for both modes when no keys are given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model.ClrStackWorker;
using JetBrains.Serialization;

namespace JetBrains.ClrStack.Worker.Tests;

public class ExecuteModeTests
{
  [Fact]
  public void PrintsSavesAndSerializesThreadsOfALiveProcess()
  {
    // The idle target gets this test's pid as its parent and is killed in finally, so it does not
    // outlive the test.
    using var target = WorkerRun.StartIdle(Environment.ProcessId);
    try
    {
      var printed = WorkerRun.Run($"--pid {target.Id}");
      Assert.Equal(0, printed.ExitCode);
      Assert.StartsWith("Number of threads without frames:", printed.Output);

      // A GUID in the name keeps runs from sharing a file, and the quotes keep a temp path with
      // spaces as one argument.
      var saveTo = Path.Combine(Path.GetTempPath(), $"stacks-{Guid.NewGuid()}.txt");
      Assert.Equal(0, WorkerRun.Run($"--pid {target.Id} --save-to \"{saveTo}\"").ExitCode);
      Assert.StartsWith("Number of threads without frames:", File.ReadAllText(saveTo));

      var binary = Path.GetTempFileName();
      // The binary path goes through the environment, not through a key, so the arguments are the
      // same as in the printing run.
      var serialized = WorkerRun.Run($"--pid {target.Id}", new Dictionary<string, string> { [RunProcessHelper.SerializeToBytesToEnvVar] = binary });
      Assert.Equal(0, serialized.ExitCode);
      var result = CollectStackTracesResult.Read(new SerializationCtx(new Serializers()), new UnsafeReader(File.ReadAllBytes(binary)));
      Assert.Null(result.ErrorMessage);
      // The three counts are summed because the target's threads may land in any of the listed,
      // well-known or frameless groups.
      Assert.True(result.Threads.Count + result.NumberOrWellKnownThreads + result.NumberOfThreadsWithoutFrames > 0);
    }
    finally
    {
      target.Kill();
    }
  }

  [Fact]
  public void PidWithoutDotNetProcessFailsWithExitCode3()
  {
    // sleep is a native process, so the worker finds no CLR to attach to.
    using var process = Process.Start(new ProcessStartInfo("sleep", "30"))!;
    try
    {
      var failed = WorkerRun.Run($"--pid {process.Id}");
      Assert.Equal(3, failed.ExitCode);
      Assert.Contains("CLR not found in process", failed.Error);
    }
    finally
    {
      process.Kill();
    }
  }

  [Fact]
  public void NoKeysPrintsHelpOfBothModes()
  {
    // Empty arguments satisfy neither mode's required keys, so the worker prints help for both and
    // exits with 1.
    var help = WorkerRun.Run("");
    Assert.Equal(1, help.ExitCode);
    Assert.Contains("--parentPid <int>", help.Error);
    Assert.Contains("--pid <int>", help.Error);
  }
}
