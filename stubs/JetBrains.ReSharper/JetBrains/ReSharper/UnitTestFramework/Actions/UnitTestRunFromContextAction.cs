// Stands in for the IDE's action running the tests of the user's context through a run host.
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.ReSharper.UnitTestFramework.Actions;

public abstract class UnitTestRunFromContextAction : IExecutableAction
{
  protected abstract IHostProvider GetHostProvider();

  protected virtual void DoWhenLaunchCreated(IUnitTestLaunch launch, bool sessionShouldBeFocused)
  {
  }

  public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) => GetElements(context) != null;

  public void Execute(IDataContext context, DelegateExecute nextExecute)
  {
    var elements = GetElements(context);
    if (elements == null) return;
    var launcher = UnitTestLauncher.Instance;
    var session = context.GetData(UnitTestDataConstants.Session.CURRENT) ?? new UnitTestSession("Tests", elements.Criterion, launcher.SolutionElements);
    // Launch runs synchronously in this stub, so Execute returns only after every test process has
    // exited, unlike the IDE's action.
    launcher.Launch(session, launcher.SolutionElements.Where(elements.Criterion.Matches).ToList(), GetHostProvider(), launch => DoWhenLaunchCreated(launch, false));
  }

  protected virtual UnitTestElements? GetElements(IDataContext context) => context.GetData(UnitTestDataConstants.Elements.SELECTED);
}
