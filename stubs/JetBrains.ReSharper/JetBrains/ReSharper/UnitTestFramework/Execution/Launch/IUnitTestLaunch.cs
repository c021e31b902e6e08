// Stands in for the IDE's launch of a test session's tests.
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

public interface IUnitTestLaunch
{
  Lifetime Lifetime { get; }

  IUnitTestSession Session { get; }

  UnitTestLaunchSettings Settings { get; }

  ISource<Unit> Started { get; }
}
