/*
 * Returns immediate synthetic object info for the Roslyn aliases of a given stack frame.
 */
using System.Collections.Generic;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation.NewGen.Compilation;

namespace Mono.Debugging.Backend.SyntheticVariable;

public interface ISyntheticInfoProvider<TValue>
{
  IEnumerable<ImmediateSyntheticObject> GetInfoForRoslynAliases(IStackFrame stackFrame);
}
