/*
 * Represents one session: its modules, metadata, id, info and a signal of suspicions, plus an
 * event raised when the session finishes.
 */
using System;
using DPA.Core.DataCollector.Dal;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Session
{
  public interface ISession // Created after SessionStart woth suspicion producing
  {
    ISessionModules Modules { get; }

    ISignal<Suspicion> OnSuspicion { get; }
    
    ISessionMetadata Metadata { get; }

    /// <summary>
    /// A plain .NET event, unlike the signal members, so handlers are added and removed with += and
    /// -=.
    /// </summary>
    event Action EvSessionFinished;

    SessionId Id { get; }
    
    SessionInfo Info { get; }
  }
}
