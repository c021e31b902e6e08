/*
 * A thin wrapper around a delegate that starts a profiling instance. StartProfiling passes the
 * configuration to that delegate and returns its result unchanged, which may be null.
 */
namespace JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestRunner
{
  using System;
  using JetBrains.Annotations;
  using JetBrains.Profiler.Configuration;
  using JetBrains.ProfilingInstance;

  public class UnitTestProfileSession
  {
    private readonly Func<ProfileConfiguration, IMeasureProfilingInstance> myRunner;

    public UnitTestProfileSession(Func<ProfileConfiguration, IMeasureProfilingInstance> runner)
    {
      myRunner = runner;
    }

    [CanBeNull]
    public IMeasureProfilingInstance StartProfiling(ProfileConfiguration configuration)
    {
      return myRunner(configuration);
    }
  }
}
