// Stands in for the IDE's launch of a test session's tests.
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

public interface IUnitTestLaunch : IUserDataHolder
{
  bool HasKey<T>(Key<T> key) where T : class;

  Lifetime Lifetime { get; }

  ISolution Solution { get; }

  IUnitTestSession Session { get; }

  UnitTestLaunchSettings Settings { get; }

  ISource<Unit> Started { get; }
}
