/*
 * Runs DebugMonoJob on the Mono sample program and asserts on the lines it prints to standard
 * output. The arguments used here are the sample source, a comma-separated list of file:line
 * breakpoints, an optional expression, and options such as --step, --set-next, or -- followed by
 * arguments for the program. The tests cover the session start report, binding and hitting
 * breakpoints, evaluating expressions, the frames and values of a stopped thread, stepping,
 * setting the next statement, and an unhandled exception.
 */
using System;
using System.IO;
using Host.Jobs;

namespace Mono.Debugging.Soft.Tests
{
  public class DebugMonoJobTests
  {
    private static readonly string ourSample = Path.Combine(AppContext.BaseDirectory, "Debugger/MonoSample/Sample.cs");

    /// <summary>
    /// Every run must return 0, and standard output is restored in finally so a failing run does
    /// not keep the capture in place.
    /// </summary>
    private static string RunJob(params string[] args)
    {
      var output = new StringWriter();
      var console = Console.Out;
      Console.SetOut(output);
      try
      {
        Assert.Equal(0, new DebugMonoJob().Run(args));
      }
      finally
      {
        Console.SetOut(console);
      }
      return output.ToString();
    }

    [Fact]
    public void SessionStartsReportsVersionAssembliesAndExit()
    {
      // With no arguments, the job still starts the session and runs the program to its exit.
      var text = RunJob();
      Assert.Matches(@"Session started: mono 6\.\S+ .*, protocol 2\.\d+", text);
      Assert.Matches(@"Active thread: \d+, state Running", text);
      Assert.Contains("Loaded assembly: /usr/lib/mono/4.5/mscorlib.dll", text);
      Assert.Matches(@"Loaded assembly: .*Sample\.exe", text);
      Assert.Matches(@"Symbols of Sample\.exe: Portable, documents: .*Sample\.cs\r?\n", text);
      Assert.Contains("Type loaded: Sample+Point; types in Sample.cs: Sample+Point, Sample", text);
      Assert.Contains("Session reports TargetExited, exit code 0", text);
      // 49 is 7 squared, so the sample's Square is called with n = 7.
      Assert.Contains("Program output: hello 49 3 3p", text);
    }

    [Fact]
    public void LineBreakpointBindsAndIsHitAndALineWithoutCodeIsNotBound()
    {
      var text = RunJob(ourSample, ourSample + ":14," + ourSample + ":16");
      Assert.Contains("Breakpoint Sample.cs:14 bound in Sample.Square at IL offset 1", text);
      Assert.Contains("Breakpoint Sample.cs:16 not bound: ", text);
      Assert.DoesNotContain("Breakpoint Sample.cs:16 bound", text);
      Assert.Contains("Session reports TargetHitBreakpoint", text);
      Assert.Contains("Breakpoint hit: Sample.cs:14, thread 1", text);
      Assert.DoesNotContain("Breakpoint hit: Sample.cs:16", text);
    }

    [Fact]
    public void ExpressionIsCompiledAndInterpretedOverTheFramesValuesAndABadOneGivesItsError()
    {
      Assert.Contains("Evaluated n * 2 = 14", RunJob(ourSample, ourSample + ":14", "n * 2"));
      // A bad expression prints its compiler error where the value would go, and the job still
      // exits with 0.
      Assert.Contains("Evaluated n +* 2 = The * or -> operator must be applied to a pointer", RunJob(ourSample, ourSample + ":14", "n +* 2"));
    }

    [Fact]
    public void StoppedThreadShowsItsFramesWithMethodFileLineAndTheirArgumentsAndLocalsRendered()
    {
      var text = RunJob(ourSample, ourSample + ":14");
      Assert.Matches(@"Threads: \d+ \(active\)\r?\n", text);
      Assert.Matches(@"Frame 0: Sample\.Square at .*Sample\.cs:14\r?\n", text);
      Assert.Matches(@"Frame 1: Sample\.Main at .*Sample\.cs:23\r?\n", text);
      Assert.DoesNotContain("Frame 2:", text);
      Assert.Contains("  argument n = 7", text);
      Assert.Contains("  argument args = String[0]", text);
      Assert.Contains("  local text = \"hello\"", text);
      Assert.Contains("  local items = Int32[3] {[0] = 1, [1] = 2, [2] = 3}", text);
      Assert.Contains("  local point = Sample.Point {Name = \"p\", X = 3}", text);
      Assert.Contains("  local result = 0", text);
    }

    [Fact]
    public void StepIntoAndOverMoveToTheExpectedLines()
    {
      var text = RunJob(ourSample, ourSample + ":23", "--step", "into,over,over,over");
      Assert.Matches(@"Step into\r?\nSession reports TargetStopped\r?\nStepped to Sample\.Square at Sample\.cs:13\r?\n" +
        @"Step over\r?\nSession reports TargetStopped\r?\nStepped to Sample\.Square at Sample\.cs:14\r?\n" +
        @"Step over\r?\nSession reports TargetStopped\r?\nStepped to Sample\.Square at Sample\.cs:15\r?\n" +
        @"Step over\r?\nSession reports TargetStopped\r?\nStepped to Sample\.Main at Sample\.cs:24\r?\n", text);
      Assert.Contains("Program output: hello 49 3 3p", text);
    }

    [Fact]
    public void NextStatementMovesTheStoppedThreadToTheGivenOffset()
    {
      var text = RunJob(ourSample, ourSample + ":14", "--set-next", "0");
      Assert.Contains("Next statement set at IL offset 0, line 13", text);
      Assert.Contains("Program output: hello 49 3 3p", text);
    }

    [Fact]
    public void UnhandledExceptionStopsWithItsTypeAndMessageThenTheProcessExits()
    {
      var text = RunJob(ourSample, ourSample + ":16", "--", "fail");
      Assert.Contains("Session reports UnhandledException", text);
      Assert.Contains("Unhandled exception: System.InvalidOperationException: sample failure", text);
      Assert.Matches(@"Frame 0: Sample\.Main at .*Sample\.cs:26", text);
      Assert.Contains("Session reports TargetExited", text);
      Assert.Contains("Process exit code 1", text);
    }

    [Fact]
    public void BreakpointInATypeLoadedLaterBindsWhenItLoadsAndIsHit()
    {
      // Sample+Point loads at line 22: its field initializer (line 8) has no loaded type before then.
      var text = RunJob(ourSample, ourSample + ":8");
      var bound = text.IndexOf("Breakpoint Sample.cs:8 bound in Sample+Point..ctor", StringComparison.Ordinal);
      var notBound = text.IndexOf("Breakpoint Sample.cs:8 not bound: Didn't find loaded method for Sample.cs:8. Type is not loaded yet.", StringComparison.Ordinal);
      // The not-bound message must come before the bound one, which shows the breakpoint was bound
      // only after its type loaded.
      Assert.True(notBound >= 0 && bound > notBound, text);
      Assert.Contains("Breakpoint hit: Sample.cs:8", text);
      Assert.Matches(@"Frame 1: Sample\.Main at .*Sample\.cs:22", text);
    }
  }
}
