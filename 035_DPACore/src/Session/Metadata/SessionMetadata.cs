/*
 * Exposes the session's modules and methods, and converts a runtime stack trace into a comparison
 * StackTrace frame by frame, in the same order.
 */
using DPA.Core.Model;
using DPA.Core.Model.Session;
using JetBrains.Annotations;

namespace DPA.Core.Session.Metadata
{
  [UsedImplicitly]
  public class SessionMetadata : ISessionMetadata
  {
    public SessionMetadata(ISessionModules sessionModules, ISessionMethods sessionMethods)
    {
      SessionModules = sessionModules;
      SessionMethods = sessionMethods;
    }

    public ISessionModules SessionModules { get; }
    public ISessionMethods SessionMethods { get; }

    public StackTrace GetComparisionStackTrace(RuntimeStackTrace runtimeStacktrace)
    {
      var stackFrames = new StackFrame[runtimeStacktrace.StackFrames.Length];

      for (var i = 0; i < runtimeStacktrace.StackFrames.Length; i++)
      {
        // A frame's managed method index selects its metadata method, and that method's module
        // index selects the module. The new frame keeps the module file name, the method name
        // parts and the frame's IL offset.
        var metadataMethod = SessionMethods.GetMetadataMethod(runtimeStacktrace.StackFrames[i].ManagedMethodIndex);
        var module = SessionModules.GetMetadataModule(metadataMethod.MetadataModuleIndex);
        stackFrames[i] = new StackFrame(new Method(new Module(module.Path.Name),
                                                   metadataMethod.MethodNameParts),
                                        null, runtimeStacktrace.StackFrames[i].IlOffset);
      }

      return new StackTrace(stackFrames);
    }
  }
}
