/*
 * Assembles the dependency scope for one profiled session. It takes both the parent builder and
 * the data session's builder as parents, registers the session-level services and itself as
 * ISession, and gives each enabled issue type its own sub-scope. During construction the session
 * is persisted through the suspicion cache to obtain its SessionInfo and Id. Once the suspicion
 * filter's processing state is ready, EvSessionFinished is raised at most once.
 */
using System;
using System.Collections.Generic;
using BeatyBit.Armature.Core;
using DPA.Core.DataSessionScope;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Metadata;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Annotations;
using BeatyBit.Armature;
using JetBrains.Common.ArmatureExtension;

namespace DPA.Core.Assembler
{
  public class SessionScope : ScopeWithIssueTypeSubScopes, ISession
  {
    private bool mySessionFinishedRaised;

    public SessionScope(Lifetime lifetime, [NotNull] Builder parentBuilder, [NotNull] ProcessInfo processInfo,
      [NotNull] ICollection<IssueType> enabledInspections, ISessionStatistics sessionStatistics, IDataSession dataSession)
      : base(lifetime, enabledInspections, parentBuilder, dataSession.Builder)
    {
      if (processInfo == null)
        throw new ArgumentNullException(nameof(processInfo));
      if (enabledInspections == null)
        throw new ArgumentNullException(nameof(enabledInspections));

      Builder.Treat<ISession>().AsInstance(this);
      Builder.Treat<ProcessInfo>().AsInstance(processInfo);
      Builder.Treat<ISessionStatistics>().AsInstance(sessionStatistics);
      Builder.Treat<IInspector>().AsCreated<Inspector>().AsSingleton(lifetime);
      Builder.Treat<ISuspicionFilterService>().AsCreated<SuspicionFilterService>().AsSingleton(lifetime);
      Builder.Treat<IAsyncMethodOwnerResolver>().AsCreated<AsyncMethodResolver>().AsSingleton(lifetime);

      // Info and Id are both set before the issue-type components below are registered. Id is read
      // back from the registered SessionInfo, which is the instance returned by PersistSession
      // rather than the one first constructed.
      Builder.Treat<SessionInfo>().AsInstance(Info = CreateSessionInfo(processInfo));
      Builder.Treat<SessionId>().AsInstance(Id = Builder.Build<SessionInfo>().Id);

      // The IInspection of each enabled issue type, built in its own sub-scope, becomes reachable
      // through one IIssueTypeServiceLocator<IInspection> singleton.
      RegisterIssueTypeServiceLocator<IInspection>(lifetime);
      IssueTypeScopesRegistrations.RegisterSessionScopeIssueComponents(this, lifetime, enabledInspections);

      Builder.Build<ISuspicionFilterService>().ProcessingState.WhenReady(lifetime, RaiseSessionFinished);
    }

    /// <summary>
    /// Binds TInspection as the IInspection singleton only inside the sub-scope of issueType. That
    /// issue type must be among the enabled ones, or the lookup throws.
    /// </summary>
    public void RegisterIssueTypeServices<TInspection>(Lifetime lifetime, IssueType issueType) where TInspection : IInspection
    {
      GetIssueTypeScopeBuilder(issueType).Builder.Treat<IInspection>()
        .AsCreated<TInspection>().AsSingleton(lifetime);
    }

    private SessionInfo CreateSessionInfo(ProcessInfo processInfo)
    {
      var sessionInfo = new SessionInfo(processInfo.ExePath, DateTime.UtcNow);
      sessionInfo = Builder.Build<ISuspicionCache>().PersistSession(sessionInfo);
      return sessionInfo;
    }

    private void RaiseSessionFinished()
    {
      // The flag keeps the event to a single firing even if the ready callback is invoked again.
      if (!mySessionFinishedRaised)
      {
        mySessionFinishedRaised = true;
        EvSessionFinished?.Invoke();
      }
    }

    public ISessionMetadata Metadata => Builder.Build<ISessionMetadata>();

    public ISessionModules Modules => Builder.Build<ISessionModules>();

    public ISignal<Suspicion> OnSuspicion => Builder.Build<ISuspicionFilterService>().OnSuspicion;

    public event Action EvSessionFinished;

    public SessionId Id { get; }

    public SessionInfo Info { get; }
  }
}
