/*
 * Converts runtime stack frames, stack traces and session descriptions into stored records, and
 * keeps in-memory maps from storage IDs to the model objects built from them. Each Persist method
 * writes a storage item and takes the ID the storage returns. If an object for that ID is already
 * cached, it returns that object, so equal IDs share one instance. Each Get method reads its map
 * and, on a miss, loads the record from storage, resolving methods, sequence points and strings
 * through the metadata cache and string storage.
 */
using System;
using DPA.Core.Session;
using DPA.Core.Storage.Dal;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl.Util;
using DPA.Core.Util;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class SuspicionCache : ISuspicionCache
  {
    private readonly ChunkHashMap<StackFrameId, StackFrame> myStackFrameCache = new ChunkHashMap<StackFrameId, StackFrame>();
    private readonly ChunkHashMap<StackTraceId, StackTrace> myStackTraceCache = new ChunkHashMap<StackTraceId, StackTrace>();
    private readonly ChunkHashMap<SessionId, SessionInfo> mySessionInfoCache = new ChunkHashMap<SessionId, SessionInfo>();

    [NotNull]
    private readonly IMetadataCache myMetadataCache;

    [NotNull]
    private readonly ISuspicionStorage mySuspicionStorage;

    [NotNull]
    private readonly IStringStorage myStringStorage;

    public SuspicionCache([NotNull] IMetadataCache metadataCache, [NotNull] ISuspicionStorage suspicionStorage,
      [NotNull] IStringStorage stringStorage)
    {
      myMetadataCache = metadataCache;
      mySuspicionStorage = suspicionStorage;
      myStringStorage = stringStorage;
    }

    #region StackFrame and StackTrace

    /// <summary>
    /// Consults the map first and calls load only on a miss, storing the result, so later calls for
    /// the same ID are served from the map.
    /// </summary>
    private static TModel Get<TId, TModel>(TId id, ChunkHashMap<TId, TModel> map, Func<TId, TModel> load)
      where TModel: class
    {
      if (map.TryGetValue(id, out var model))
        return model;
      model = load(id);
      map.Add(id, model);
      return model;
    }

    private StackFrame PersistStackFrame([NotNull] RuntimeStackFrame model, [NotNull] ISessionMetadata sessionMetadata)
    {
      // The session metadata maps the runtime method index to its metadata method, which is needed
      // both to persist the method and to resolve the sequence point.
      var metadataMethod = sessionMetadata.SessionMethods.GetMetadataMethod(model.ManagedMethodIndex);

      var method = myMetadataCache.PersistMethod(model.ManagedMethodIndex, metadataMethod, sessionMetadata);
      var sequencePoint = model.SequencePoint == null
        ? null
        : myMetadataCache.PersistSequencePoint(metadataMethod, model.SequencePoint.Value, sessionMetadata);

      // A frame without a sequence point is stored with SequencePointId.Empty, which
      // LoadStackFrame turns back into a null sequence point.
      var dalItem = new DalStackFrame(method.Id, sequencePoint?.Id ?? SequencePointId.Empty, model.IlOffset);
      var id = mySuspicionStorage.StackFrames.Persist(dalItem);
      if (myStackFrameCache.TryGetValue(id, out var result))
        return result;

      result = new StackFrame(id, method, sequencePoint, model.IlOffset);
      myStackFrameCache.Add(result.Id, result);
      return result;
    }

    [NotNull]
    private StackFrame GetStackFrame(StackFrameId id)
    {
      return Get(id, myStackFrameCache, LoadStackFrame);
    }

    [NotNull]
    private StackFrame LoadStackFrame(StackFrameId stackFrameId)
    {
      var stackFrame = mySuspicionStorage.StackFrames.Load(stackFrameId);

      return new StackFrame(stackFrameId,
        myMetadataCache.GetMethod(stackFrame.MethodId),
        stackFrame.SequencePointId == SequencePointId.Empty ? null : myMetadataCache.GetSequencePoint(stackFrame.SequencePointId),
        stackFrame.IlOffset);
    }

    [NotNull]
    public StackTrace PersistStackTrace([NotNull] [ItemNotNull] RuntimeStackTrace runtimeStacktrace,
      [NotNull] ISessionMetadata sessionMetadata)
    {
      // Frames are persisted first and in order, because the stored trace holds only their IDs; an
      // empty runtime trace gives an empty stored trace.
      var stackFrames = new StackFrame[runtimeStacktrace.StackFrames.Length];
      for (var i = 0; i < runtimeStacktrace.StackFrames.Length; ++i)
      {
        stackFrames[i] = PersistStackFrame(runtimeStacktrace.StackFrames[i], sessionMetadata);
      }


      var item = new DalStackTrace(Array.ConvertAll(stackFrames, a => a?.Id ?? StackFrameId.Empty));
      var id = mySuspicionStorage.StackTraces.Persist(item);
      if (myStackTraceCache.TryGetValue(id, out var stackTrace))
        return stackTrace;

      stackTrace = new StackTrace(id, stackFrames);
      myStackTraceCache.Add(stackTrace.Id, stackTrace);
      return stackTrace;
    }

    [NotNull]
    public StackTrace GetStackTrace(StackTraceId id)
    {
      return Get(id, myStackTraceCache, LoadStackTrace);
    }

    [NotNull]
    private StackTrace LoadStackTrace(StackTraceId stackTraceId)
    {
      var stackTrace = mySuspicionStorage.StackTraces.Load(stackTraceId);

      return new StackTrace(stackTraceId, Array.ConvertAll(stackTrace.StackFrames,
        a => a == StackFrameId.Empty
          ? null
          : GetStackFrame(a)));
    }
    #endregion

    #region SessionInfo

    [NotNull]
    public SessionInfo PersistSession(SessionInfo model)
    {
      // A session that already carries an ID is returned unchanged, without touching storage.
      if (!model.Id.IsEmpty)
        return model;

      // A null or empty name is not stored: it gets StringId.Empty and keeps its own value. A
      // session persisted with a null name therefore returns null here but loads later as
      // string.Empty.
      var name = string.IsNullOrEmpty(model.Name) ? new PersistedItem<StringId, string>(StringId.Empty, model.Name) : myStringStorage.PersistString(model.Name);
      var path = myStringStorage.PersistString(model.Path);

      var item = new DalSessionInfo(name.Id, path.Id, model.StartTimestampUtc);
      var id = mySuspicionStorage.Sessions.Persist(item);
      if (mySessionInfoCache.TryGetValue(id, out var sessionInfo))
        return sessionInfo;

      model = new SessionInfo(id, name.Value, path.Value, model.StartTimestampUtc);
      mySessionInfoCache.Add(model.Id, model);
      return model;
    }

    [NotNull]
    public SessionInfo GetSession(SessionId id)
    {
      return Get(id, mySessionInfoCache, LoadSessionInfo);
    }

    [NotNull]
    private SessionInfo LoadSessionInfo(SessionId sessionId)
    {
      var dalSessionInfo = mySuspicionStorage.Sessions.Load(sessionId);

      return new SessionInfo(sessionId,
        dalSessionInfo.ProcessName == StringId.Empty ? string.Empty : myStringStorage.LoadString(dalSessionInfo.ProcessName),
        myStringStorage.LoadString(dalSessionInfo.ProcessPath),
        dalSessionInfo.StartTimestamp);
    }
    #endregion
  }
}
