// Stands in for the IDE's action running the tests of the session tree through a run host.
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.ReSharper.UnitTestFramework.Actions;

public abstract class UnitTestRunTreeActionBase : UnitTestRunFromContextAction
{
  protected abstract IHostProviderDescriptor GetHostProviderDescriptor();

  protected override IHostProvider GetHostProvider() => GetHostProviderDescriptor().Provider;

  protected override UnitTestElements? GetElements(IDataContext context) => context.GetData(UnitTestDataConstants.Session.CURRENT) is { } session ? new UnitTestElements(session.Criterion.Value) : null;
}
