/*
 * Groups entity storages for stack frames, stack traces and session info, each keyed by its own id
 * type, plus statistics logging.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl;
using DPA.Core.Storage.Impl.Util;

namespace DPA.Core.Storage
{
  public interface ISuspicionStorage
  {
    IEntityStorage<StackFrameId, DalStackFrame> StackFrames { get; }
    IEntityStorage<StackTraceId, DalStackTrace> StackTraces { get; }
    IEntityStorage<SessionId, DalSessionInfo> Sessions { get; }
   
    void LogStatistics();
  }
}
