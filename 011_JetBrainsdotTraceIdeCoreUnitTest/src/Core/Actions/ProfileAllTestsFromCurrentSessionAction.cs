/*
 * Adds the profiling commands to the unit test menus and toolbars. Each action class inherits its
 * run behaviour from a framework base class and overrides only the host lookup, so the chosen
 * tests run under the provider registered as PerformanceProviderId. The other run and debug
 * actions use their own hosts instead. The interfaces on each class place it in, or next to, the
 * named action groups.
 */
namespace JetBrains.dotTrace.Ide.Core.UnitTesting.Core.Actions
{
  using System;
  using System.Linq;
  using JetBrains.Annotations;
  using JetBrains.Application.UI.ActionsRevised.Menu;
  using JetBrains.DotTrace.DataStructures.resources.DotTraceCore.ThemedIcons;
  using JetBrains.Profiler.Resources;
  using JetBrains.ReSharper.Feature.Services.Actions;
  using JetBrains.ReSharper.Feature.Services.Menu;
  using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
  using JetBrains.ReSharper.UnitTestFramework.Actions;
  using JetBrains.ReSharper.UnitTestFramework.UI.Session.Actions;
  using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
  using JetBrains.dotTrace.Ide.Core.UnitTesting.Resources;
  using JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestHostProvider;

  /// <summary>
  /// Profiles every test in the current session. It resolves the performance host by its identifier
  /// rather than taking the first registered host.
  /// </summary>
  [Action(typeof(Strings), "ProfileAllTestsFromCurrentSessionActionText", Id = 8402, Icon = typeof(DotTraceCoreThemedIcons.UtrProfileAll))]
  public class ProfileAllTestsFromCurrentSessionAction : UnitTestSessionRunAllActionBase,
    IInsertLast<UnitTestSessionRunAllActionGroup>
  {
    protected override IHostProviderDescriptor GetHostProviderDescriptor()
    {
      return UnitTestHost.Instance.GetProviderDescriptor(PerformanceHostProvider.PerformanceProviderId);
    }
  }

  /// <summary>
  /// Profiles every test in the solution.
  /// </summary>
  [Action(typeof(Strings), "ProfileAllTestsFromSolutionActionText", Id = 4525, Icon = typeof(DotTraceCoreThemedIcons.UtrProfileAll))]
  public class ProfileAllTestsFromSolutionAction : UnitTestRunSolutionActionsBase,
    IInsertLast<UnitTestRunSolutionActionsActionGroup>
  {
    /// <summary>
    /// Finds the host by type among the registered descriptors instead of by identifier.
    /// FirstOrDefault yields null when no PerformanceHostProvider is registered.
    /// </summary>
    protected override IHostProvider GetHostProvider()
    {
      return UnitTestHost.Instance.GetProviderDescriptors().OfType<PerformanceHostProvider>().FirstOrDefault();
    }
  }

  /// <summary>
  /// Profiles every test in the current tree. It has no Id or insertion interface, unlike the
  /// session and solution variants.
  /// </summary>
  [Action(typeof(Strings), "ProfileAllTestsActionText", Icon = typeof(DotProfilerThemedIcons.ProfileAll))]
  public class ProfilerAllTestsInCurrentTreeAction : UnitTestRunTreeActionBase
  {
    protected override IHostProviderDescriptor GetHostProviderDescriptor()
    {
      return UnitTestHost.Instance.GetProviderDescriptor(PerformanceHostProvider.PerformanceProviderId);
    }
  }

  /// <summary>
  /// Profiles the tests under the caret or selection. It is inserted into three groups: the
  /// solution item test group, the unit test context menu and the run-from-context group.
  /// </summary>
  [Action(typeof(Strings), "ProfileUnitTestsActionText", Id = 9267, Icon = typeof(DotTraceCoreThemedIcons.UtrProfile))]
  public class ProfileTestsInCurrentContextAction : UnitTestRunFromContextAction,
    IInsertLast<IntoSolutionItemGroup_Test>,
    IInsertLast<UnitTestContextMenuActionGroup>,
    IInsertLast<UnitTestRunFromContextActionGroup>
  {
    protected override IHostProvider GetHostProvider()
    {
      return UnitTestHost.Instance.GetProvider(PerformanceHostProvider.PerformanceProviderId);
    }
  }

  /// <summary>
  /// Context-menu entry inside the unit test session window. It has no Action attribute of its own.
  /// </summary>
  public class UnitTestSessionContextMenuProfileTestsFromContextAction : UnitTestRunFromContextAction,
    IInsertLast<UnitTestSessionContextMenuRunFromContextActionGroup>
  {
    protected override IHostProvider GetHostProvider()
    {
      return UnitTestHost.Instance.GetProvider(PerformanceHostProvider.PerformanceProviderId);
    }
  }

  /// <summary>
  /// Profiles the selected tests once per target framework. It is inserted first relative to the
  /// session context-menu profile action.
  /// </summary>
  [Action("UnitTest.ProfileTestsInAllTargetFrameworks", typeof(Strings), "InAllTargetFrameworksActionText", Id = 336164614, Icon = typeof(DotTraceCoreThemedIcons.UtrProfile))]
  public class UnitTestProfileInAllTargetFrameworks : UnitTestRunInAllTargetFrameworksBase, IInsertFirst<UnitTestSessionContextMenuProfileTestsFromContextAction>
  {
    protected override IHostProvider GetHostProvider()
    {
        return UnitTestHost.Instance.GetProvider(PerformanceHostProvider.PerformanceProviderId);
    }
  }
}
