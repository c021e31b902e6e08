/*
 * Mirrors the issues from the ready-issues provider into ActiveIssues, dropping any added issue
 * whose user-code stack frames resolve to a declaration carrying a SuppressMessage attribute with
 * the DPA category that the issue suppressor accepts. Reanalyze, which the constructor also calls,
 * moves to a new lifetime from the sequential row and clears ActiveIssues under a main-thread
 * read. It then schedules Resubscribe on the task scheduler. Resubscribe queues every add/remove
 * notification in one shared ConcurrentQueue and pokes a processing actor. That actor drains the
 * queue in ProcessQueue under a background read taken on commit, and sends the results to a UI
 * actor that alone writes ActiveIssues.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Session;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Tasks;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Intentions.CSharp.DisableWarning;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Caches;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Files;
using JetBrains.ReSharper.Psi.Resources;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading.Tasks;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  [UsedImplicitly]
  public class CodebaseFilterService : ICodebaseFilterService
  {
    /// <summary>
    /// Its short name picks candidate member names in ProcessQueue, and its instances on resolved
    /// declarations are read in IssueIsSuppressed.
    /// </summary>
    public static readonly IClrTypeName SuppressMessageAttribute = DisableBySuppressMessageHelper.SuppressMessageAttributeFqn;
    /// <summary>
    /// The first positional argument of the attribute must equal this string exactly, or
    /// SuppressedByAttributeFilter returns false.
    /// </summary>
    public static readonly string DpaCategory = "ReSharper.DPA";

    private readonly Lifetime myLifetime;
    [NotNull]
    private readonly IReadyIssuesProvider myActualIssuesService;
    /// <summary>
    /// Written by the UI actor's handler and cleared by Reanalyze, both on the main thread.
    /// </summary>
    readonly DictionaryEvents<IssueId, Issue> myActiveIssues = new DictionaryEvents<IssueId, Issue>("CodebaseFilterService", null); 
    private readonly ISolution mySolution;
    private readonly ITaskScheduler myTaskScheduler;
    [NotNull]
    private readonly ISolutionStatistics myStatistics;
    [NotNull]
    private readonly MethodDeclarationsCache myMethodDeclarationsCache;
    private readonly IIssueSuppressor myIssueSuppressor;
    private readonly IShellLocks myLocks;
    /// <summary>
    /// Each Reanalyze takes the next lifetime from this row, which ends the previous one along with
    /// its subscription and actors.
    /// </summary>
    private readonly SequentialLifetimes myLifetimeRow;
    private readonly ILogger myLogger = Logger.GetLogger<CodebaseFilterService>();
    private readonly IModuleReferenceResolveContext myModuleReferenceResolveContext;

    public CodebaseFilterService([NotNull] IReadyIssuesProvider actualIssuesService,
      IShellLocks locks,
      ISolution solution, 
      SolutionManagerBase solutionManager,
      ITaskScheduler taskScheduler, 
      [NotNull] ISolutionStatistics statistics,
      [NotNull] MethodDeclarationsCache methodDeclarationsCache,
      [NotNull] IIssueSuppressor issueSuppressor, 
      Lifetime lifetime)
    {
      myLifetime = lifetime;
      myActualIssuesService = actualIssuesService;
      myLocks = locks;
      mySolution = solution;
      myTaskScheduler = taskScheduler;
      myStatistics = statistics ?? throw new ArgumentNullException(nameof(statistics));
      myMethodDeclarationsCache = methodDeclarationsCache ?? throw new ArgumentNullException(nameof(methodDeclarationsCache));
      myIssueSuppressor = issueSuppressor ?? throw new ArgumentNullException(nameof(issueSuppressor));

      State = DataProviders.CreateAsync(ProcessingState.Ready);

      myLifetimeRow = new SequentialLifetimes(lifetime.CreateNested().Lifetime);
      myModuleReferenceResolveContext = UniversalModuleReferenceContext.Instance;

      // Runs a first analysis at construction, so ActiveIssues fills without an outside call.
      Reanalyze();
    }

    public IAsyncDataProvider<ProcessingState> State { get; }

    public IDictionaryEvents<IssueId, Issue> ActiveIssues => myActiveIssues;

    public void Reanalyze()
    {
      myLogger.Trace("Reanalyze");
      myTaskScheduler.Schedule(new AsyncLifetime(myLifetime, nameof(Reanalyze) + ".KillingLifetime"), _ =>
      {
        myLogger.Trace("Reanalyze: task started");
        // Ends the lifetime of any earlier run before this one clears and resubscribes.
        var lt = myLifetimeRow.Next();
        lt.StartMainRead(() =>
        {
          myLogger.Trace("Reanalyze: clearing active issues");

          myActiveIssues.Clear();

          /// <see cref="ActiveIssues"/> on <see cref="ICodebaseFilterService.State"/> set changes
          /// and it is possible that <see cref="ActiveIssues"/> is cleared after issues are added
          /// so there is a need to recreate all resubscriptions.
          myLocks.Tasks.Scheduler.AsIScheduler(true).Queue(() =>
          {
            // Runs only while lt is alive, so a newer Reanalyze that has already ended lt skips
            // this stale resubscription.
            lt.TryExecute(() =>
            {
              return myTaskScheduler.Schedule(new AsyncLifetime(myLifetime, nameof(Reanalyze) + ".Resubscribing"),
                (_) =>
                {
                  // Binds the advice and both actors to lt, so they all stop when the next
                  // Reanalyze starts.
                  Resubscribe(lt);
                });
            });
          });
        });
      });
    }

    private void Resubscribe(Lifetime lifetime)
    {
      // Must run on the task scheduler's thread, where Reanalyze schedules it.
      myTaskScheduler.AssertCurrentThread();
      
      myLogger.Trace("Resubscribe");
      // Applies filtered add/remove events to myActiveIssues on the guarded main-thread scheduler,
      // with an unbounded queue.
      var uiActor = new Actor<(AddRemove, Issue)>(
        name: "CodebaseFilterService.UpdateUI",
        lifetime: lifetime,
        handler: @event =>
        {
          var (action, issue) = @event;
          switch (action)
          {
            case AddRemove.Add:
              myActiveIssues.Add(issue.IssueId, issue);
              break;
            case AddRemove.Remove:
              // RemoveIfExist leaves the dictionary unchanged for a removal of an issue that was
              // filtered out and never added.
              myActiveIssues.RemoveIfExist(issue.IssueId, issue);
              break;
          }
        },
        masterLock: myLocks.Tasks.GuardedMainThreadScheduler,
        queueLimit: int.MaxValue
      );

      var processingActor = OnCommitBackgroundReadLockRetryingActor(lifetime);

      // One queue per subscription, and every message carries it, so one ProcessQueue call may
      // drain events from several notifications. Later messages then find it empty and return
      // early.
      var eventsToProcess = new ConcurrentQueue<(AddRemove, Issue)>();
      myActualIssuesService!.ActualIssues.AddRemove.Advise(lifetime,
        args =>
        {
          myLogger.Trace("Advise {0}, Ack: {1}, IssueId: {2}",
            args.Action, args.IsAcknowledging, args.Value.Key);
          eventsToProcess.Enqueue((args.Action, args.Value.Value));
          // Each event posts a message, but the work is done by draining the shared queue rather
          // than per message.
          processingActor.SendAsync(new IssueEvent(eventsToProcess, uiActor));
        });
    }

    private Actor<IssueEvent> OnCommitBackgroundReadLockRetryingActor(Lifetime lifetime)
    {
      // Declared before assignment so the handler's closure can resend a message to this same
      // actor on retry.
      Actor<IssueEvent> actor = null;

      actor = new Actor<IssueEvent>(
        name: "ProcessingActor",
        lifetime: lifetime,
        handler: async state =>
        {
          if (state.EventsToProcess.IsEmpty)
            return;
          try
          {
            // Waits until documents are committed, then runs ProcessQueue under a background read
            // lock bound to the lifetime.
            await mySolution.GetPsiServices().Files.StartBackgroundReadOnCommit(lifetime, () =>
              ProcessQueue(lifetime, state.EventsToProcess, state.UIQueue));
          }
          catch (Exception ex)
          when (lifetime.IsNotAlive)
          {
            // The lifetime has ended, so nothing is retried: cancellation is only traced and any
            // other exception is logged silently.
            if (ex.IsOperationCanceled())
              myLogger.Trace($"OperationCanceledException caught, lifetime.IsAlive {lifetime.IsAlive}. Terminating...");
            else
              myLogger.LogExceptionSilently(ex);
          }
          catch (Exception ex) when (ex.IsOperationCanceled())
          {
            // The lifetime is still alive, so the interrupted work is retried. Events not yet
            // handled stay in the queue, because ProcessQueue dequeues only after handling an
            // event.
            myLogger.Trace($"OperationCanceledException caught, lifetime.IsAlive {lifetime.IsAlive}. Waiting timeout...");

            try
            {
              // The delay ends early if the lifetime ends, and that cancellation is swallowed so
              // control still reaches the resend below.
              await Task.Delay(TimeSpan.FromSeconds(1), lifetime);
            }
            catch (TaskCanceledException)
            {
            }

            myLogger.Trace($"OperationCanceledException caught. Retrying...");
            actor?.SendAsync(state);
          }
        },
        masterLock: myLocks.Tasks.GuardedMainThreadScheduler,
        queueLimit: int.MaxValue
      );
      return actor;
    }

    /// <summary>
    /// Drains the shared queue in order, sending each filtered result to the UI channel, and throws
    /// if the lifetime ends or the read is interrupted.
    /// </summary>
    private void ProcessQueue(Lifetime lifetime,
      ConcurrentQueue<(AddRemove, Issue)> eventsToProcess,
      ISendChannel<(AddRemove, Issue)> uiActor)
    {
      if (eventsToProcess.Count is 0) 
        return;
      
      lifetime.ThrowIfNotAlive();
      mySolution.GetPsiServices().Files.AssertAllDocumentAreCommitted();
      // Names of members with the attribute are gathered once per drain and used as a cheap name
      // test before any declaration is resolved.
      var memberNamesWithIgnoreAttribute = mySolution.GetMembersByAttributeName(SuppressMessageAttribute.ShortName)
          .AsSet();

      // Each pass peeks, processes, then dequeues, so an exception thrown mid-event leaves that
      // event at the head for the retry.
      while (true)
      {
        lifetime.ThrowIfNotAlive();
        JetBrains.Application.Interruption.Current.CheckAndThrow();
        var processingState = DataProviders.CreateAsync(ProcessingState.Ready);

        // The queue is empty, so draining is done.
        if (!eventsToProcess.TryPeek(out var nextEvent))
        {
          if (processingState.Value != ProcessingState.Ready)
          {
            processingState.Value = ProcessingState.Ready;
            myLogger.Trace("{0}: {1}", nameof(processingState), processingState.Value);
            myLogger.Trace("{0}.Count: {1}", nameof(myMethodDeclarationsCache), myMethodDeclarationsCache.CacheSize);
            myLogger.Verbose("{0}: {1}", nameof(ActiveIssues), ActiveIssues.Count);
          }

          break;
        }

        if (processingState.Value != ProcessingState.Processing)
        {
          processingState.Value = ProcessingState.Processing;
          myLogger.Trace("{0}: {1}, {2}: {3}", nameof(processingState), processingState.Value, nameof(eventsToProcess), eventsToProcess.Count);
        }

        ProcessIssueEvent(nextEvent, memberNamesWithIgnoreAttribute, uiActor);
        // Removes the event that was just handled, only after it was fully processed.
        eventsToProcess.TryDequeue(out var _);
      }
    }

    private void ProcessIssueEvent((AddRemove Action, Issue Issue) nextEvent, ISet<string> memberNamesWithIgnoreAttribute,
      ISendChannel<(AddRemove, Issue)> uiActor)
    {
      var (action, issue) = nextEvent;
      myLogger.Trace("{0} {1} IssueId: {2}", nameof(ProcessIssueEvent),action, issue.IssueId);
      switch (action)
      {
        case AddRemove.Add:
          // No member in the solution has the attribute, so the add is forwarded without resolving
          // frames and without recording statistics.
          if (memberNamesWithIgnoreAttribute.Count == 0)
          {
            uiActor.SendAsync((AddRemove.Add, issue));
            break;
          }
          var issueIsSuppressed = IssueIsSuppressed(issue, memberNamesWithIgnoreAttribute);
          myLogger.Trace("{0}: {1}, IssueId: {2}", nameof(IssueIsSuppressed), issueIsSuppressed, issue.IssueId);
          if (!issueIsSuppressed)
            uiActor.SendAsync((AddRemove.Add, issue));

          // Counts every checked add as suppressed or not suppressed under its issue type.
          if (issueIsSuppressed)
            myStatistics.IssuesSuppressed(issue.Type);
          else
            myStatistics.IssuesNotSuppressed(issue.Type);
          break;
        case AddRemove.Remove:
          // Removals are forwarded unfiltered.
          uiActor.SendAsync((AddRemove.Remove, issue));
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Returns true at the first attribute on any examined frame that suppresses the issue. A null
    /// issue is never suppressed.
    /// </summary>
    private bool IssueIsSuppressed([CanBeNull] Issue issue, ISet<string> memberNamesWithIgnoreAttribute)
    {
      if (issue is null)
        return false;
      // The property pattern also skips null frames.
      foreach (var frame in issue.StackTrace.StackFrames.Where(sf => sf is { IsUserCode: true }))
      {
        var method = frame.UserMethod;
        // Constructor frames are examined whatever their name. Other frames are examined only if
        // their method name is in the attributed-name set.
        if (IsConstructorFrame(method.NameParts.Name) ||
            memberNamesWithIgnoreAttribute.Contains(method.NameParts.Name))
        {
          // The resolve-context cookie covers the cache lookup and the attribute reads, and is
          // disposed at the end of this if block.
          using var cookie = CompilationContextCookie.GetOrCreate(myModuleReferenceResolveContext);

          // Frames whose method does not map to a declared element are skipped.
          if (!myMethodDeclarationsCache.TryGetDeclaredElement(method, out var declaredElement))
            continue;

          if (!(declaredElement is IAttributesOwner declarationAttributes))
            continue;

          foreach (var attribute in
            declarationAttributes.GetAttributeInstances(SuppressMessageAttribute,
              AttributesSource.Declarations))
          {
            if (SuppressedByAttributeFilter(issue, attribute))
              return true;
          }
        }
      }
      return false;
    }

    private bool SuppressedByAttributeFilter(Issue issue, IAttributeInstance attribute)
    {
      var first = attribute.PositionParameter(0);

      if (!first.IsConstant)
        return false;

      var firstConstant = first.ConstantValue;

      if (!firstConstant.IsString())
        return false;

      if ((string)firstConstant.Value != DpaCategory)
        return false;

      var second = attribute.PositionParameter(1);

      if (!second.IsConstant)
        return false;


      var secondConstant = second.ConstantValue;
      if (!secondConstant.IsString())
        return false;

      // A null string constant is rejected here, before StartsWith is called on it.
      if (secondConstant.Value == null)
        return false;

      // The prefix test is case-sensitive, so "dpa0001" fails.
      if (!((string)secondConstant.Value).StartsWith("DPA"))
        return false;

      string messageSender = ((string) secondConstant.Value);

      var messageId = attribute.NamedParameter("MessageId");
      // MessageId is optional, and a missing, non-constant or non-string value is passed on as
      // null.
      var messageIdConst = messageId.IsConstant ? messageId.ConstantValue : null;

      string messageIdString = (messageIdConst != null && messageIdConst.IsString()) ? (string)messageIdConst.Value : null;

      return myIssueSuppressor.SuppressedByAttributeFilter(issue, messageSender, messageIdString);
    }

    /// <summary>
    /// These are the CLR metadata names of instance and static constructors.
    /// </summary>
    private bool IsConstructorFrame(string methodName) => methodName == ".ctor" || methodName == ".cctor";

    /// <summary>
    /// Message for the processing actor, holding the shared event queue and the UI channel.
    /// Equality uses the default equality of both members.
    /// </summary>
    private struct IssueEvent : IEquatable<IssueEvent>
    {
      public ConcurrentQueue<ValueTuple<AddRemove, Issue>> EventsToProcess { get; set; }
      public ISendChannel<(AddRemove, Issue)> UIQueue { get; set; }

      public IssueEvent(ConcurrentQueue<ValueTuple<AddRemove, Issue>> EventsToProcess, ISendChannel<(AddRemove, Issue)> UIQueue)
      {
        this.EventsToProcess = EventsToProcess;
        this.UIQueue = UIQueue;
      }

      /// <summary>
      /// Produces text of the form "IssueEvent { EventsToProcess = …, UIQueue = … }".
      /// </summary>
      public override string ToString()
      {
        StringBuilder builder = new StringBuilder();
          builder.Append("IssueEvent");
          builder.Append(" { ");
          if (PrintMembers(builder)) {
            builder.Append(' ');
          }
          builder.Append('}');
          return builder.ToString();
      }

      private bool PrintMembers(System.Text.StringBuilder builder)
      {
        builder.Append("EventsToProcess = ");
        builder.Append(EventsToProcess);
        builder.Append(", UIQueue = ");
        builder.Append(UIQueue);
        return true;
      }

      public static bool operator !=(IssueEvent left, IssueEvent right) => !(left == right);

      public static bool operator ==(IssueEvent left, IssueEvent right) => left.Equals(right);

      /// <summary>
      /// Combines the two member hashes, scaling the first by a constant multiplier before adding
      /// the second.
      /// </summary>
      public override int GetHashCode() => EqualityComparer<ConcurrentQueue<ValueTuple<AddRemove, Issue>>>.Default.GetHashCode(EventsToProcess) * -1521134295 + EqualityComparer<ISendChannel<(AddRemove, Issue)>>.Default.GetHashCode(UIQueue);

      public override bool Equals(object obj) => obj is IssueEvent other && Equals(other);

      public bool Equals(IssueEvent other)
      {
        return EqualityComparer<ConcurrentQueue<ValueTuple<AddRemove, Issue>>>.Default.Equals(EventsToProcess, other.EventsToProcess) && EqualityComparer<ISendChannel<(AddRemove, Issue)>>.Default.Equals(UIQueue, other.UIQueue);
      }
      public void Deconstruct(out ConcurrentQueue<ValueTuple<AddRemove, Issue>> EventsToProcess, out ISendChannel<(AddRemove, Issue)> UIQueue)
      {
        EventsToProcess = this.EventsToProcess;
        UIQueue = this.UIQueue;
      }
    }
  }
}
