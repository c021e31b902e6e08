// Stands in for the coverage engine's continuous testing: while on, each trigger builds the solution and runs the continuous testing tests under coverage.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Settings;
using JetBrains.dotCover.EntryPoints.Legacy.EvaluationTracker.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Filtering.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.Controller;

/// <summary>
/// Acts only while the session's ContinuousTestingIsOn is true. A trigger that asks for a build
/// runs the tests only if that build neither failed nor was cancelled, and each run is added to
/// Runs. SetTests clears the criteria and AppendTests adds one; the session then holds the
/// solution's elements matching any of them. Most constructor arguments, appendToCurrentRun and the
/// session argument go unused.
/// </summary>
public abstract class ContinuousTestingController : IContinuousTestingController
{
  private readonly ISolutionBuilder mySolutionBuilder;
  private readonly IUnitTestingFacade myUnitTestingFacade;
  private readonly UnitTestSession mySession;
  private readonly List<IUnitTestElementCriterion> myCriteria = new();

  protected ContinuousTestingController(Lifetime lifetime, ILogger logger, IEnumerable<IContinuousTestingTrigger> triggers,
    ISolutionBuilder solutionBuilder, IContinuousTestingOwnBuildsRegistry ownBuildsRegistry, IEnumerable<IContinuousTestingBuildHelper> buildHelpers,
    IFiltersProvider filtersProvider, ISolutionCoverageWorkspaceController workspaceController,
    ISolutionCoverageMissingCoverageInfoTracker missingCoverageInfoTracker, SolutionDocumentChangesService documentChangesService,
    ISolutionCoverageThreading solutionCoverageThreading, IEvaluationTrackerFacade evaluationTrackerFacade, ISettingsStore settingsStore,
    IUnitTestingFacade unitTestingFacade, ContinuousTestingStartAssistant startAssistant, IDotCoverStatistics statistics)
  {
    mySolutionBuilder = solutionBuilder;
    myUnitTestingFacade = unitTestingFacade;
    mySession = new UnitTestSession("Continuous Testing", new ElementsCriterion(new IUnitTestElement[0]), UnitTestLauncher.Instance.SolutionElements);
    foreach (var trigger in triggers)
      trigger.Fired.Advise(lifetime, OnTriggered);
  }

  /// <summary>
  /// The runs continuous testing started.
  /// </summary>
  public List<UnitTestLaunch> Runs { get; } = new();

  public IUnitTestSession Session => mySession;

  public bool ContinuousTestingEnabled() => mySession.ContinuousTestingIsOn.Value;

  public void ToggleContinuousTesting() => mySession.ContinuousTestingIsOn.Value = !mySession.ContinuousTestingIsOn.Value;

  public void SetTests(IUnitTestSession session, UnitTestElements tests, bool appendToCurrentRun)
  {
    myCriteria.Clear();
    AppendTests(session, tests, appendToCurrentRun);
  }

  public void AppendTests(IUnitTestSession session, UnitTestElements tests, bool appendToCurrentRun)
  {
    myCriteria.Add(tests.Criterion);
    var criteria = myCriteria.ToList();
    mySession.Criterion.Value = new ElementsCriterion(UnitTestLauncher.Instance.SolutionElements.Where(e => criteria.Any(c => c.Matches(e))));
  }

  protected abstract SolutionBuilderRequestAdvancedSettings GetAdvancedBuildRequestSettings();

  private void OnTriggered(ContinuousTestingTriggerEventArgs args)
  {
    if (!ContinuousTestingEnabled()) return;
    if (args.Build)
    {
      var request = mySolutionBuilder.Build(GetAdvancedBuildRequestSettings());
      if (request.HasErrors.Value || request.HasCancelled.Value) return;
    }
    Runs.Add(myUnitTestingFacade.RunCovered(mySession, mySession.Elements));
  }
}
