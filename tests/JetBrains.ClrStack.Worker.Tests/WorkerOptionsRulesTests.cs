/*
 * Checks the command-line rules. When undefined keys are kept as they are, one parse can be mapped
 * to either mode's options, and a missing required key fails only the mode that needs it. Also
 * checks that a thread counts as well-known only when every one of its frames is an idle frame.
 */
using System.Linq;
using JetBrains.Util.CommandLineMapper;

namespace JetBrains.ClrStack.Worker.Tests;

public class WorkerOptionsRulesTests
{
  /// <summary>
  /// TreatUndefinedKeyAsIs lets keys of the other mode, such as --port here, pass through without
  /// failing the mapping.
  /// </summary>
  private static ICommandLineParser Parse(string args) =>
    CLI.Parser.Universal("worker " + args, settings => settings.TreatUndefinedKeyAsIs());

  [Fact]
  public void MissingRequiredKeyFailsMappingAndOtherModesKeysAreLeftAsIs()
  {
    var parser = Parse("--pid 42 --port 5");
    var error = Assert.Throws<CommandLineMappingException>(() => CLI.Mapper.Default<WorkerOptions>(parser).Map(parser));
    Assert.Contains("parentPid", error.Message);

    var execute = CLI.Mapper.Default<ExecuteOptions>(parser).Map(parser);
    Assert.Equal(42, execute.Pid);
    Assert.Null(execute.TimeoutMs);
    // An unset TimeoutMs is left out of ToString, so only the pid is printed.
    Assert.Equal("--pid=42", execute.ToString());
  }

  [Fact]
  public void ThreadIsWellKnownOnlyWhenEveryFrameIsAnIdleFrame()
  {
    var idle = new[] { "System.Threading.Monitor.Wait(System.Object)", "System.Threading.Thread.StartCallback()" };
    Assert.True(ThreadsToFilter.IsWellKnownThread(idle));
    // Adding one application frame to the idle frames is enough to make the thread not well-known.
    Assert.False(ThreadsToFilter.IsWellKnownThread(idle.Append("MyApp.Program.Main()").ToArray()));
  }
}
