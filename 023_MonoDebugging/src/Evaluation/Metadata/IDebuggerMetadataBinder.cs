/*
 * Maps a reified type, seen from a given stack frame, to a caller-chosen metadata type.
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Evaluation.Metadata
{
  public interface IDebuggerMetadataBinder<TMetaType> where TMetaType: class
  {
    TMetaType ToMetadataType(IStackFrame stackFrame, IReifiedType type);
  }
}
