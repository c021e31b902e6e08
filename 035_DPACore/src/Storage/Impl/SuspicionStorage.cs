/*
 * Opens three entity storages in one scope, for stack frames, stack traces and sessions. Each has
 * its own map id, id marshaller and id source from the generator, and other code persists and
 * loads entities through the exposed properties. Frames and sessions are marshalled as raw struct
 * bytes; stack traces, which hold an array, use the length-prefixed marshaller.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Annotations;
using JetBrains.Util;

namespace DPA.Core.Storage.Impl
{
  [UsedImplicitly]
  public class SuspicionStorage : ISuspicionStorage
  {
    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<SuspicionStorage>();

    public SuspicionStorage([NotNull] IStorageScope storageScope, [NotNull] IIdGenerator idGenerator)
    {
      StackFrames = new EntityStorage<StackFrameId, DalStackFrame>(storageScope, "StackFrames",
        StackFrameId.UnsafeMarshaller, DalMarshallers.Unmanaged<DalStackFrame>(), idGenerator.NextStackFrameId);
      // A stored stack trace is an array of StackFrameIds that refer to entries in the frames map
      // above.
      StackTraces = new EntityStorage<StackTraceId, DalStackTrace>(storageScope, "StackTraces",
        StackTraceId.UnsafeMarshaller, DalMarshallers.StackTrace, idGenerator.NextStackTraceId);
      Sessions = new EntityStorage<SessionId, DalSessionInfo>(storageScope, "Sessions", SessionId.UnsafeMarshaller,
        DalMarshallers.Unmanaged<DalSessionInfo>(), idGenerator.NextSessionId);
    }

    public IEntityStorage<StackFrameId, DalStackFrame> StackFrames { get; }
    public IEntityStorage<StackTraceId, DalStackTrace> StackTraces { get; }
    public IEntityStorage<SessionId, DalSessionInfo> Sessions { get; }

    /// <summary>
    /// Logs the current entry counts of all three maps on one line.
    /// </summary>
    public void LogStatistics() => ourLogger.Info(
      $"Stack frames: {StackFrames.Count}, stack traces: {StackTraces.Count}, sessions: {Sessions.Count}");
  }
}
