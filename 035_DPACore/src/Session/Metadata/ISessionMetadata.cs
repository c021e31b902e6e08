/*
 * Exposes the session's modules and methods, and converts a RuntimeStackTrace into the Model
 * StackTrace used for comparison.
 */
using DPA.Core.Model;
using DPA.Core.Model.Session;

namespace DPA.Core.Session.Metadata
{
  public interface ISessionMetadata
  {
    ISessionModules SessionModules { get; }
    ISessionMethods SessionMethods { get; }
    DPA.Core.Model.StackTrace GetComparisionStackTrace(RuntimeStackTrace runtimeStacktrace);
  }
}
