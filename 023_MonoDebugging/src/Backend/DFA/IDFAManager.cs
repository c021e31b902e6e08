/*
 * Entry point for data-flow analysis on a stack frame, with loop-iteration queries and a lookup of
 * tracker results by start location.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using Mono.Debugging.Backend.DFA.LoopsTracking;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.DFA;

public interface IDFAManager
{
    /// <summary>
    /// Returns nothing; results go to signalToWriteTo, and the operation and paused-context
    /// lifetimes bound the work.
    /// </summary>
    void DoDFA(IStackFrame stackFrame, IEvaluationOptions options, NewDFAInfoDto typeRepresentationInfoForDfa, Lifetime operationLifetime,
        ISignal<DFAResult> signalToWriteTo, Lifetime pausedContextLifetime);

    /// <summary>
    /// Besides the DFAResult, it returns position and iteration infos and the ids of loops to
    /// remove through out parameters.
    /// </summary>
    DFAResult GetLoopInfo(
        LoopIdIterationChosenInfo loopRequest, Lifetime lf, out IReadOnlyCollection<DFALoopPositionAndIterationInfo> positionAndIterationInfos, out IReadOnlyCollection<int> loopsIdsToRemove);

    /// <summary>
    /// The result may be null.
    /// </summary>
    [CanBeNull]
    IDFATrackerResults GetDFATrackerResults(SourceLocation dfaStartLocation);
}
