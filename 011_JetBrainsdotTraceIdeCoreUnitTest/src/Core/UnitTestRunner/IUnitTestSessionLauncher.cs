/*
 * Creates a profiling session bound to one launch's lifetime.
 */
namespace JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestRunner
{
  using JetBrains.Lifetimes;

  public interface IUnitTestSessionLauncher
  {
    UnitTestProfileSession StartNewSession(Lifetime launchLifetime);
  }
}
