/*
 * Builds a unit test profiling configuration with IdeProfilingConfiguration and layers it onto a
 * user configuration with BuildConfiguration. CleanupConfiguration then restores the user's
 * values. BuildConfiguration works on a copy, so the user's object is left unchanged. An empty
 * configuration clears the argument and leaves the user's control settings in place.
 */
using System.Collections.Generic;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Profiler.Windows.Options;
using JetBrains.Profiler.Windows.Signal;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class UnitTestConfigurationTests
{
  /// <summary>
  /// The user side turns off immediate start, uses remote control with endpoint "user", profiles
  /// child processes filtered to "child" and adds one environment variable.
  /// </summary>
  private static ProfileConfiguration UserConfiguration() => new()
  {
    Info = new PerformanceInfo { StartImmediately = false },
    Argument = new StandaloneArgument { ProfileChildProcesses = true, Scope = new ScopeArgument { ProcessNameFilters = new[] { "child" } } },
    CoreOptions = new CoreOptions
    {
      ControlKind = ControlKind.Remote, RemoteEndPoint = "user",
      AdditionalEnvironmentVariables = new[] { new KeyValueItem { Key = "USER", Value = "1" } }
    }
  };

  [Fact]
  public void TestRunOverridesTheUserConfigurationOnACopyAndCleanupPutsTheUserControlBack()
  {
    var user = UserConfiguration();
    var test = IdeProfilingConfiguration.CreateUnitTestConfiguration(
      new StandaloneArgument { FileName = "testhost" }, ControlKind.Inactive, "runner", new Dictionary<string, string> { ["RUN"] = "2" }, null);

    var run = test.BuildConfiguration(user);

    var argument = (StandaloneArgument) run.Argument;
    Assert.Equal("testhost", argument.FileName);
    // The child-process flag and name filter come from the user's argument, even though the test
    // argument sets neither.
    Assert.True(argument.ProfileChildProcesses);
    Assert.Equal(new[] { "child" }, argument.Scope.ProcessNameFilters);
    Assert.Equal(ReprofileDisableReason.TestRun, run.HostOptions.ReprofileDisableReason);
    // No outside control: collection starts at once.
    Assert.True(((PerformanceInfo) run.Info).StartImmediately);
    var options = (CoreOptions) run.CoreOptions;
    Assert.Equal((ControlKind.Inactive, "runner"), (options.ControlKind, options.RemoteEndPoint));
    // The environment variables are replaced, not merged: only RUN remains and USER is dropped.
    Assert.Equal("RUN", Assert.Single(options.AdditionalEnvironmentVariables).Key);
    // The user's configuration is left as it was.
    Assert.Equal(ControlKind.Remote, user.CoreOptions.ControlKind);
    Assert.Null(((StandaloneArgument) user.Argument).FileName);

    var cleaned = test.CleanupConfiguration(run, user);
    // Cleanup restores the user's control kind, endpoint and start setting, and drops the runner
    // file name.
    Assert.Equal((ControlKind.Remote, "user"), (cleaned.CoreOptions.ControlKind, cleaned.CoreOptions.RemoteEndPoint));
    Assert.False(((PerformanceInfo) cleaned.Info).StartImmediately);
    Assert.Null(((StandaloneArgument) cleaned.Argument).FileName);
  }

  [Fact]
  public void PlainRunWithoutArgumentClearsItAndAllowsReprofiling()
  {
    // With no argument the result's argument is null, reprofiling stays allowed and the user's
    // remote control is kept.
    var run = IdeProfilingConfiguration.CreateEmpty().BuildConfiguration(UserConfiguration());
    Assert.Null(run.Argument);
    Assert.Equal(ReprofileDisableReason.None, run.HostOptions.ReprofileDisableReason);
    Assert.Equal(ControlKind.Remote, run.CoreOptions.ControlKind);
  }
}
