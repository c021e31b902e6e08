/*
 * Resolves frames in two steps. An instruction pointer and a call tree node index give a nullable
 * native frame, and ResolveStackFrame turns a native frame into a RuntimeStackFrame.
 */
using DPA.Core.Model;
using DPA.Core.Model.Session;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl.Stacktrace
{
  public interface IStackframeResolver
  {
    NativeRuntimeStackFrame? ResolveByInstructionPointer(ulong instructionPointer, int callTreeNodeIndex);
    RuntimeStackFrame ResolveStackFrame(NativeRuntimeStackFrame frame);
  }
}
