/*
 * Supplies the frontend's ready issues and processing state from the processing-scope protocol
 * model. The constructor schedules a task that binds every issue loader to a shared issue
 * dictionary and mirrors the protocol's ProcessingState into a local controller. Until that task
 * runs, State reports NotStarted and no loader is bound.
 */
using System.Collections.Concurrent;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Threading;

namespace JetBrains.DPA.Ide.Core.DpaProcessingScope;

[UsedImplicitly]
public class FrontendReadyIssuesProvider : IReadyIssuesProvider
{
    [NotNull] private readonly DpaProtocolProcessingScope myProtocolProcessingScope;

    [NotNull] private readonly DictionaryEvents<IssueId, Issue> myActualIssues =
        new(nameof(FrontendReadyIssuesProvider) + nameof(myActualIssues));

    [NotNull]
    private readonly IAsyncDataController<ProcessingState> myProcessingStateController =
        DataProviders.CreateAsync(ProcessingState.NotStarted);

    public FrontendReadyIssuesProvider(
        DpaProtocolProcessingScope protocolProcessingScope,
        IMetadataLoader metadataLoader,
        ITaskScheduler taskScheduler,
        IIssueTypeServiceLocator<IIssueLoader> issueLoaderServiceLocator,
        Lifetime lifetime)
    {
        myProtocolProcessingScope = protocolProcessingScope;
        // Ties the scheduled task to an async lifetime derived from the component lifetime.
        var asyncLifetime = new AsyncLifetime(lifetime, "FrontendReadyIssuesProvider.ctor");
        taskScheduler.Schedule(asyncLifetime, _ =>
        {
            foreach (var issueLoader in issueLoaderServiceLocator.AllServices)
            {
                issueLoader.Bind(myActualIssues);
            }

            Bind(lifetime, protocolProcessingScope.ProcessingState, myProcessingStateController);
        });
        // State is assigned right away, so callers hold the same controller before and after the
        // scheduled binding.
        State = myProcessingStateController;
    }

    [NotNull]
    public IDictionaryEvents<IssueId, Issue> ActualIssues => myActualIssues;

    [NotNull]
    public IAsyncDataProvider<ProcessingState> State { get; }

    public void OutdateIssue(IssueId issueId)
    {
        // Only fires the protocol signal; the local dictionary is left to whatever the loaders do.
        myProtocolProcessingScope.OutdateIssue.Fire(issueId);
    }

    private static void Bind<T>(Lifetime lifetime, RdProperty<T> source, IAsyncDataController<T> destination, T defaultValue = default)
    {
        // Advises only while the lifetime is alive. When the lifetime ends, the destination falls
        // back to defaultValue, which is default(T) for the single caller because it passes none.
        lifetime.TryBracket(
            () => source.Advise(lifetime, state => destination.Value = state),
            () => destination.Value = defaultValue);
    }
}
