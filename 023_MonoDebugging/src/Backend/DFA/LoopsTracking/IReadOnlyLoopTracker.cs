/*
 * Read-only view of loop tracking: the ids of loops currently stayed in, all known loops, and the
 * current loop, which may be null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Backend.DFA.LoopsTracking;

public interface IReadOnlyLoopTracker
{
    IEnumerable<int> GetLoopsWeStayInIds();
    IReadOnlyCollection<DFALoopInfo> GetLoops();
    [CanBeNull] DFALoopInfo CurrentLoop { get; }
}
