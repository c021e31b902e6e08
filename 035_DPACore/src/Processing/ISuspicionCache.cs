/*
 * Stores and looks up stack traces and session info. The Persist methods turn runtime or model
 * data into stored objects, and the Get methods read them back by id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;

namespace DPA.Core.Processing
{
  public interface ISuspicionCache
  {
    /// <summary>
    /// Needs the session metadata, not just the runtime trace, to build the stored form.
    /// </summary>
    StackTrace PersistStackTrace(RuntimeStackTrace runtimeStacktrace, ISessionMetadata sessionMetadata);
    StackTrace GetStackTrace(StackTraceId id);
    SessionInfo PersistSession(SessionInfo model);
    SessionInfo GetSession(SessionId id);
  }
}
