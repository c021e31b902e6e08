/*
 * Builds a codebase filter over two ready SQL command-count issues whose only stack frame names
 * Shop.LoadOrders, then checks that only the issue not matched by that method's suppress-message
 * attribute stays active. The solution is composed with a reflection code model over this test
 * assembly, and the method declarations cache reads that same model, so the frame's method
 * resolves to the real Shop class below. SuppressMessageAttribute is conditional on CODE_ANALYSIS,
 * so this define is what keeps the attribute in the compiled metadata the reflection code model
 * reads.
 */
#define CODE_ANALYSIS
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util.Tasks;
using Host.Jobs;
using JetBrains.Application.Components;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi;

namespace DPA.Core.Tests
{
  public class CodebaseFilterServiceTests
  {
    // The codebase filter searches the IDE's code model (the dpa job's, over this assembly) for the suppress-message
    // attributes on the methods of an issue's stack: the command count issue of the command the attribute names leaves
    // the active issues, the other command's stays.
    [Fact]
    public void AnIssueSuppressedForAMethodOfItsStackLeavesTheActiveIssues()
    {
      // Disposing the definition at the end of the test terminates the lifetime handed to the
      // solution, the scheduler and the filter.
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var locks = new JetBrains.Application.Threading.Threading();
      var codeModel = new DpaJob.ReflectionCodeModel(typeof(CodebaseFilterServiceTests).Assembly);
      var solution = new HostSolution(lifetime, new ComponentContainer(lifetime));
      // Compose runs after every registration; the code model registered here is the same instance
      // passed to MethodDeclarationsCache below.
      solution.Register(locks).Register(new PsiServices()).Register(codeModel).Compose();
      var ready = new Ready();
      // The attribute's MessageId names "UPDATE Stock", the start of issue 1's command text; issue
      // 2's command does not start that way.
      ready.ActualIssues.Add(new IssueId(1), CommandCountIssue(1, "UPDATE Stock SET Count = Count - 1"));
      ready.ActualIssues.Add(new IssueId(2), CommandCountIssue(2, "SELECT * FROM Orders"));
      // Only SqlCommandCount has a suppressor in the locator, and both issues are of that type.
      var suppressor = new IssueSuppressor(new IssueTypeServiceLocator<IIssueTypeSuppressor>(
        new Dictionary<IssueType, IIssueTypeSuppressor> { [IssueType.SqlCommandCount] = new SqlCommandCountIssueTypeSuppressor() }));

      var filter = new CodebaseFilterService(ready, locks, solution, new SolutionManagerBase(),
        new PrioritySchedulers(new TaskSchedulerManager(), lifetime).High,
        new SolutionStatistics(System.Reflection.DispatchProxy.Create<IDpaUsagesCollector, DpaJob.UsagesNotCollected>()),
        new MethodDeclarationsCache(solution, codeModel, new MethodNavigationInfoCache()), suppressor, lifetime);

      // The filter works asynchronously, so the test polls for up to ten seconds; WaitUntil
      // returning false fails the assertion, and Single then checks that the survivor is issue 2.
      Assert.True(DpaBackendJob.WaitUntil(() => filter.ActiveIssues.Count == 1, TimeSpan.FromSeconds(10)));
      Assert.Equal(new IssueId(2), filter.ActiveIssues.Keys.Single());
    }

    /// <summary>
    /// Builds one issue whose first, last and max occurrence are the same count of 5, with one
    /// stack frame on Shop.LoadOrders and a sequence point that has no positions and no document.
    /// </summary>
    private static Issue CommandCountIssue(long id, string command)
    {
      var occurrence = new Occurrence<TotalCountOccurrencePayload>(new OccurrenceId(id), new TotalCountOccurrencePayload(5),
        new SessionInfo("/app/App", DateTime.UtcNow));
      // typeof(Shop).FullName gives the nested-type form with '+', the name the reflection code
      // model has for this class.
      var frame = new StackFrame(StackFrameId.Empty, new Method(new Module("App.dll"), new MethodNameParts(typeof(Shop).FullName, nameof(Shop.LoadOrders), "")),
        new DPA.Core.Model.SequencePoint(SequencePointId.Empty, Array.Empty<DocumentPosition>(), null), 0);
      return new Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>(new IssueId(id), IssueType.SqlCommandCount,
        new SqlCommandTextIssuePayload(command), occurrence, occurrence, occurrence, new StackTrace(new[] { frame }));
    }

    /// <summary>
    /// Shop only carries the attribute; LoadOrders has an empty body.
    /// </summary>
    private static class Shop
    {
      [SuppressMessage("ReSharper.DPA", "DPA0006: SQL command count", MessageId = "Command: UPDATE Stock")]
      public static void LoadOrders()
      {
      }
    }

    /// <summary>
    /// The provider reports Ready from the start; OutdateIssue throws, so the test fails if the
    /// filter calls it.
    /// </summary>
    private class Ready : IReadyIssuesProvider
    {
      public IDictionaryEvents<IssueId, Issue> ActualIssues { get; } = new DictionaryEvents<IssueId, Issue>("ready issues");
      public IAsyncDataProvider<ProcessingState> State { get; } = DataProviders.CreateAsync(ProcessingState.Ready);
      public void OutdateIssue(IssueId issueId) => throw new NotSupportedException();
    }
  }
}
