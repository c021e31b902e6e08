/*
 * Mirrors the ready-issues provider into protocol persistence and the processing scope. Additions
 * and removals in ActualIssues go to the persistence for each issue type, on the bind-data
 * scheduler. The provider's state, switched to the main thread, is copied into the scope's
 * ProcessingState. The scope also receives OutdateIssue so it can mark issues outdated through the
 * provider.
 */
using System;
using System.Threading;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Backend.DpaProcessingScope
{
  [UsedImplicitly]
  public class BackendIssueSetter
  {
    private readonly IReadyIssuesProvider myReadyIssuesProvider;
    [NotNull]
    private readonly ITaskScheduler myBindDataScheduler;
    private readonly IIssueTypeServiceLocator<IIssueProtocolPersistence> myIssueProtocolPersistenceServiceLocator;

    public BackendIssueSetter(
      DpaProtocolProcessingScope dpaProtocolProcessingScope,
      IReadyIssuesProvider readyIssuesProvider,
      ProtocolPersistence protocolPersistence,
      [NotNull]
      ITaskScheduler bindDataScheduler,
      IIssueTypeServiceLocator<IIssueProtocolPersistence> issueProtocolPersistenceServiceLocator,
      Lifetime lifetime)
    {
      myReadyIssuesProvider = readyIssuesProvider;
      myBindDataScheduler = bindDataScheduler;
      myIssueProtocolPersistenceServiceLocator = issueProtocolPersistenceServiceLocator;

      State = readyIssuesProvider.State.SwitchToMainThread(false);

      BindIssues(lifetime);

      Bind(lifetime, State, dpaProtocolProcessingScope.ProcessingState);
      
      dpaProtocolProcessingScope.SetReadyOutdateIssuesFunctor(lifetime, OutdateIssue);
    }

    private void BindIssues(Lifetime lifetime)
    {
      // TryBracket runs the opening function only while the lifetime is alive, and passes its
      // result to the closing function when the lifetime terminates.
      lifetime.TryBracket(() =>
      {
        // A separate definition owns the subscription, so it can end later than the component
        // lifetime.
        var subscriptionLifetimeDefinition =
          Lifetime.Define("BackendIssueSetter.BindIssues");

        myBindDataScheduler.Schedule(new AsyncLifetime(
            lifetime, "BackendIssueSetter.BindIssues"),
          _ =>
          {
            // The subscription is made on the bind-data scheduler, which is the thread AddIssue
            // and RemoveIssue assert on.
            myReadyIssuesProvider.ActualIssues.AddRemove.Advise(subscriptionLifetimeDefinition.Lifetime, args =>
            {
              if (args.IsAdding)
              {
                this.AddIssue(args.Value.Value);
              }
              else
              {
                this.RemoveIssue(args.Value.Value);
              }
            });
          });

        return subscriptionLifetimeDefinition;
      }, lt =>
      {
        // The component lifetime is already gone here, so the delayed termination runs under the
        // global lifetime after a 5 second sleep on the scheduler.
        myBindDataScheduler.ScheduleWithGlobalLifetime(_ =>
        {
          Thread.Sleep(5000);
          // Закрыть subscriptionLifetimeDefinition выше
          lt.Terminate();
        }, "terminate BackendIssueSetter.BindIssues");
      });
    }

    /// <summary>
    /// Copies each source value into the protocol property while the lifetime lives. On termination
    /// it resets the property to defaultValue, which is default of T unless given.
    /// </summary>
    private static void Bind<T>(in Lifetime lifetime, IDataProvider<T> source,
      RdProperty<T> destination, T defaultValue = default)
    {
      lifetime.OnTermination(() => destination.Value = defaultValue);
      source.Subscribe(lifetime, state => destination.Value = state);
    }
    
    private void AddIssue([NotNull] Issue issue)
    {
      TaskSchedulerAsserts.AssertCurrentThread(myBindDataScheduler.SchedulerManager);
      // The issue type selects the persistence; removal is done by IssueId alone.
      myIssueProtocolPersistenceServiceLocator[issue.Type].AddIssue(issue);
    }

    private void RemoveIssue([NotNull] Issue issue)
    {
      TaskSchedulerAsserts.AssertCurrentThread(myBindDataScheduler.SchedulerManager);
      myIssueProtocolPersistenceServiceLocator[issue.Type].RemoveIssue(issue.IssueId);
    }

    public IDataProvider<ProcessingState> State { get; }

    public void OutdateIssue(IssueId issueId)
    {
      myReadyIssuesProvider.OutdateIssue(issueId);
    }
  }
}
