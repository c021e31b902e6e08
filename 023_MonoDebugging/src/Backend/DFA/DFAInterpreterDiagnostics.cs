/*
 * Watches a virtual IL interpreter as it runs an instrumented method and turns calls into the type
 * named "___GeneratedEvaluationAssembly___Tracker" into DFA results: gray spans, hints, predicted
 * statements, loop positions and iteration counts, and exception-aborted infos. Every generic
 * interpreter callback is also forwarded to a DFAResultsInterpreterDiagnostics, whose call stack
 * and first-level instruction list drive the exception handling here. An ILoopTracker holds the
 * loop state, and sets of crossed and banned node ids decide which infos are suppressed. A second
 * set of per-loop lists decides whether an info is tracked, sent, or both. Each info is fired
 * alone on mySignal inside one reused DFAResult, which is cleared before each fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Special;
using Mono.Debugging.Backend.DFA.LoopsTracking;
using Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Threading;

namespace Mono.Debugging.Backend.DFA
{
    /// <summary>
    /// Only the callbacks it needs are overridden. Any other interpreter callback falls back to
    /// NullInterpreterDiagnostics.
    /// </summary>
    public class DFAInterpreterDiagnostics : NullInterpreterDiagnostics
    {
        /// <summary>
        /// Receives each fired result. The fired object is always mySingleInfoObject, so its
        /// contents are replaced by the next fire.
        /// </summary>
        private readonly ISignal<DFAResult> mySignal;
        /// <summary>
        /// Added to line numbers read from Tracker arguments before they are tracked or sent. It
        /// goes through AddLineOffset or AddOffset, or is added directly in
        /// SetLineAndColumnAfterCondition, where the column stays unchanged.
        /// </summary>
        private readonly int myOffsetToMethod;
        /// <summary>
        /// Every forwarded callback goes here first. Its CallStack and
        /// FirstLevelExecutedInstructions are read afterwards, so forwarding must stay ahead of
        /// those reads.
        /// </summary>
        private readonly DFAResultsInterpreterDiagnostics myAdditionalDiagnostics;

        /// <summary>
        /// Node ids already walked once. It is seeded from nodeIdsWeStayIn, so the first
        /// StartWalkingNodeNew for one of those ids bans it at once.
        /// </summary>
        private readonly HashSet<int> myCrossedNodeIds = new HashSet<int>();
        /// <summary>
        /// Any info whose node ids include a banned id is not sent (DontSendInfo). It is not
        /// tracked either while the current loop is only-first-iteration trackable
        /// (NeedToTrackDFAInfo).
        /// </summary>
        private readonly HashSet<int> myBannedNodeIds = new HashSet<int>();

        /// <summary>
        /// One result object reused for every fire. Each sender resets all five lists and the loop
        /// info, then adds exactly one item, so listeners see a single item per fire.
        /// </summary>
        private readonly DFAResult mySingleInfoObject = new DFAResult(new List<DFAGraySpanInfo>(),
            new List<DFAHintInfo>(), new List<DFAPredictedStatementInfo>(), new List<ExceptionPredictionAbortedInfo>(),
            new List<DFAProgressInfo>(), null);

        /// <summary>
        /// Iteration-count infos held back for loops whose IsBeforeLoopIteration arrived inside the
        /// loop predicate. The next IsLoopConditionNew for that loop sends and removes the entry.
        /// </summary>
        private readonly Dictionary<int, DFALoopIterationCountInfo>
            myLoopsWaitingToConditionValueToDFAIterationCountInfo = new Dictionary<int, DFALoopIterationCountInfo>();

        /// <summary>
        /// Loops for which AddLoopInfo drops every position and iteration info.
        /// IsBeforeLoopIteration fills it when a collectible iteration falls under DontSendInfo.
        /// </summary>
        private List<int> myLoopIdsDontInfo = new List<int>();
        /// <summary>
        /// Loops whose IsLoopPostConditionNew calls with a true value count as a new iteration. The
        /// constructor and BeforeLoopWithPostCondition add ids; a loop break or a false
        /// post-condition removes them.
        /// </summary>
        private List<int> myLoopsWithPostConditionToTrackNewIterationOnIsLoopPostConditionNewCall = new List<int>();
        /// <summary>
        /// Loops where only the first iteration is tracked. TrackOnlyFirstIteration and
        /// NeedToTrackDFAInfo test the current loop's ID against this list.
        /// </summary>
        private List<int> myLoopsWithOnlyFirstIterationTrackable = new List<int>();
        /// <summary>
        /// The first position seen for each loop. Later positions for the same loop are ignored,
        /// and iteration-only infos are paired with the position stored here.
        /// </summary>
        private Dictionary<int, DFALoopPositionInfo> myLoopIdsToPosition = new Dictionary<int, DFALoopPositionInfo>();

        /// <summary>
        /// Loops whose IsLoopConditionNew has already been handled once. Later condition calls for
        /// the same loop send no gray span, although tracking still happens.
        /// </summary>
        private readonly HashSet<int> myLoopIdConditionCame = new HashSet<int>();

        private readonly IMetadataMethod myCurrentMethod;
        private readonly IDFAThrownExceptionHandler myDFAExceptionHandler;
        private readonly IDFAExecutionTracker myDFAExecutionTracker;
        private readonly ILoopTracker myLoopTracker;
        private readonly IQueuedTasks myQueuedTasks;
        private readonly Lifetime myLifetime;

        /// <summary>
        /// The method each thrown exception value came from. ExceptionThrown writes it and
        /// FireExceptionThrown reads it with the indexer, so ExceptionThrown must run first for
        /// that value or a KeyNotFoundException follows.
        /// </summary>
        private readonly Dictionary<ThrownExceptionStackValue, IMetadataMethod>
            myMethodsWhereExceptionThrown = new Dictionary<ThrownExceptionStackValue, IMetadataMethod>();

        /// <summary>
        /// Set by a loop break that asks to skip the next end-of-loop marker. The next IsEndOfLoop
        /// call clears it and does nothing else.
        /// </summary>
        private bool myNeedToSkipFollowingEndLoop = false;

        /// <summary>
        /// Ids for which StartWrapCall ran but neither WrapExpression nor EndWrapCall has run yet.
        /// Only EndWrapCall for an id still in this set emits a gray span.
        /// </summary>
        private readonly HashSet<int> myCoalesceAssignmentStarted = new HashSet<int>();
        /// <summary>
        /// Counts LogInstruction calls so that queued tasks are pumped on every tenth instruction.
        /// </summary>
        private int instructionCounter;

        public DFAInterpreterDiagnostics(ISignal<DFAResult> signal, int offsetToMethod,
            DFAResultsInterpreterDiagnostics additionalDiagnostics, ICollection<int> nodeIdsWeStayIn,
            IMetadataMethod currentMethod, IDFAThrownExceptionHandler dfaExceptionHandler,
            IDFAExecutionTracker dfaExecutionTracker, ILoopTracker loopTracker,
            IStaticDFAInformation staticDFAInformation, IQueuedTasks queuedTasks, Lifetime lifetime)
        {
            // Seeding happens before any Tracker call can arrive, so ids the caller already stays
            // in are treated as walked once.
            myCrossedNodeIds.AddRange(nodeIdsWeStayIn);
            this.mySignal = signal;
            this.myOffsetToMethod = offsetToMethod;
            this.myAdditionalDiagnostics = additionalDiagnostics;
            myCurrentMethod = currentMethod;
            myDFAExceptionHandler = dfaExceptionHandler;
            myDFAExecutionTracker = dfaExecutionTracker;
            myLoopTracker = loopTracker;
            myQueuedTasks = queuedTasks;
            myLifetime = lifetime;
            // Must stay after the field assignments. AddLoopInfo fires on mySignal, which would
            // still be null if this ran earlier.
            FireInitialLoopInfo(staticDFAInformation);
        }

        private void FireInitialLoopInfo(IStaticDFAInformation staticDFAInformation)
        {
            // Each entry of LoopsWeStayIn is deconstructed. The fifth element is not used here.
            foreach (var (loopId, type, lineAfterCondition, columnAfterCondition,
                         _, needToTrackNewIteration, isCheckedOnlyFirstIteration) in staticDFAInformation
                         .LoopsWeStayIn)
            {
                // Post-condition loops that need new-iteration tracking are registered, so later
                // true results of IsLoopPostConditionNew advance their iteration count.
                if (needToTrackNewIteration)
                {
                    myLoopsWithPostConditionToTrackNewIterationOnIsLoopPostConditionNewCall.Add(loopId);
                }

                // Only-first-iteration loops get no initial loop info. Every other loop is
                // announced at iteration 1 with its position after the condition.
                if (isCheckedOnlyFirstIteration)
                {
                    myLoopsWithOnlyFirstIterationTrackable.Add(loopId);
                }
                else
                {
                    AddLoopInfo(new DFALoopPositionInfo(loopId, lineAfterCondition, columnAfterCondition),
                        new DFALoopIterationCountInfo(loopId, 1));
                }
            }
        }

        /// <summary>
        /// Clears every payload so that a fire carries only what the caller adds next. The cleared
        /// lists are the same instances listeners received earlier.
        /// </summary>
        private void ResetMySingleInfoObject()
        {
            mySingleInfoObject.GraySpanInfos.Clear();
            mySingleInfoObject.DfaHintInfos.Clear();
            mySingleInfoObject.HighlightPredictedExecutionStatements.Clear();
            mySingleInfoObject.PredictionAbortedInfos.Clear();
            mySingleInfoObject.DFAProgressInfos.Clear();
            mySingleInfoObject.DFALoopPositionAndIterationInfo = null;
        }

        /// <summary>
        /// Sends one predicted-statement highlight as its own result.
        /// </summary>
        private void ShowStatementExecutionPredicted(DFAPredictedStatementInfo up)
        {
            ResetMySingleInfoObject();
            mySingleInfoObject.HighlightPredictedExecutionStatements.Add(up);
            mySignal.Fire(mySingleInfoObject);
        }

        /// <summary>
        /// Sends one gray span as its own result. Suppression and tracking are decided by callers
        /// before this is reached.
        /// </summary>
        private void AddGrayOutSpanInfo(DFAGraySpanInfo graySpanInfo)
        {
            ResetMySingleInfoObject();
            mySingleInfoObject.GraySpanInfos.Add(graySpanInfo);
            mySignal.Fire(mySingleInfoObject);
        }

        /// <summary>
        /// Sends one hint as its own result.
        /// </summary>
        private void AddHintInfo(DFAHintInfo dfaHintInfo)
        {
            ResetMySingleInfoObject();
            mySingleInfoObject.DfaHintInfos.Add(dfaHintInfo);
            mySignal.Fire(mySingleInfoObject);
        }

        /// <summary>
        /// Either argument may be null, but not both. The loop id comes from the position if given,
        /// otherwise from the iteration info, and loops in myLoopIdsDontInfo are skipped.
        /// </summary>
        public void AddLoopInfo(DFALoopPositionInfo positionInfo, DFALoopIterationCountInfo iterationCountInfo)
        {
            if (positionInfo == null && iterationCountInfo == null)
            {
                return;
            }

            var loopId = positionInfo != null ? positionInfo.LoopId : iterationCountInfo.LoopId;
            if (myLoopIdsDontInfo.Contains(loopId))
            {
                return;
            }

            ResetMySingleInfoObject();
            // A position is stored only the first time. If one is stored now, the payload starts
            // as iteration 1, for example a (position, null) call from inside a predicate.
            if (positionInfo != null && !myLoopIdsToPosition.ContainsKey(loopId))
            {
                myLoopIdsToPosition[loopId] = positionInfo;
                mySingleInfoObject.DFALoopPositionAndIterationInfo =
                    new DFALoopPositionAndIterationInfo(myLoopIdsToPosition[loopId],
                        new DFALoopIterationCountInfo(loopId, 1));
            }

            // An iteration info replaces the payload and is paired with the stored position. That
            // position must already exist, from this call or an earlier one, or the dictionary
            // indexer throws. For example, (null, count 3) after an earlier position fires that
            // position with 3.
            if (iterationCountInfo != null)
            {
                mySingleInfoObject.DFALoopPositionAndIterationInfo =
                    new DFALoopPositionAndIterationInfo(myLoopIdsToPosition[loopId], iterationCountInfo);
            }

            // This fires even when the position was already known and no iteration info was given;
            // the result then carries no loop info.
            mySignal.Fire(mySingleInfoObject);
        }

        /// <summary>
        /// Arguments are read by position from the Tracker call frame, so each overload must match
        /// the Tracker method's parameter order. Here a bool is at argument 0, node ids at 1, and
        /// start-line, start-column, end-line and end-column arrays at 2 through 5. Array arguments
        /// are cast to SZArrayStackValue, and a non-array value throws InvalidCastException.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out bool value, out int[] nodeIds, out int[] sls,
            out int[] scs, out int[] els, out int[] ecs)
        {
            value = frame.GetArgument(0).GetStackValue().GetPrimitiveValue<bool>();
            nodeIds = ((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            sls = ((SZArrayStackValue)frame.GetArgument(2).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            scs = ((SZArrayStackValue)frame.GetArgument(3).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            els = ((SZArrayStackValue)frame.GetArgument(4).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            ecs = ((SZArrayStackValue)frame.GetArgument(5).GetStackValue()).ToPrimitiveArray<int>().NotNull();
        }

        /// <summary>
        /// Layout for IsBeforeLoopIteration: node ids at 0, loop node id at 1, line at 2, column at
        /// 3, and at 4 a bool telling whether the call is inside the loop predicate.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out int[] nodeIds, out int nodeId, out int l,
            out int c, out bool isBeforePredLoopCondition)
        {
            ReadMethodArgs(frame, out nodeIds);
            nodeId = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
            l = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            c = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
            isBeforePredLoopCondition = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<bool>();
        }

        /// <summary>
        /// Layout for the predicted-statement calls: node ids, four span ints, and at argument 5
        /// the raw stack value, left unconverted so each caller interprets it.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out int[] nodeIds, out int sl, out int sc,
            out int el, out int ec, out IInterpreterStackValue value)
        {
            ReadMethodArgs(frame, out nodeIds);
            sl = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
            sc = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            el = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
            ec = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<int>();
            value = frame.GetArgument(5).GetStackValue();
        }

        /// <summary>
        /// Layout for AddHintNew: a bool at 0, node ids at 1, then four span ints.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out bool value, out int[] nodeIds, out int sl,
            out int sc, out int el, out int ec)
        {
            value = frame.GetArgument(0).GetStackValue().GetPrimitiveValue<bool>();
            nodeIds = ((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            sl = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            sc = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
            el = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<int>();
            ec = frame.GetArgument(5).GetStackValue().GetPrimitiveValue<int>();
        }

        /// <summary>
        /// Layout for IsLoopConditionNew: a bool condition value, node ids, loop node id, then four
        /// span arrays that the caller expects to hold one element each.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out bool value, out int[] nodeIds,
            out int loopNodeId, out int[] sls, out int[] scs, out int[] els, out int[] ecs)
        {
            value = frame.GetArgument(0).GetStackValue().GetPrimitiveValue<bool>();
            nodeIds = ((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            loopNodeId = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            sls = ((SZArrayStackValue)frame.GetArgument(3).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            scs = ((SZArrayStackValue)frame.GetArgument(4).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            els = ((SZArrayStackValue)frame.GetArgument(5).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            ecs = ((SZArrayStackValue)frame.GetArgument(6).GetStackValue()).ToPrimitiveArray<int>().NotNull();
        }

        /// <summary>
        /// Layout for BeforeOnlyFirstIterationTrackableLoop: node ids at 0 and loop node id at 1.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out int[] nodeIds, out int loopNodeId)
        {
            ReadMethodArgs(frame, out nodeIds);
            loopNodeId = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
        }

        /// <summary>
        /// Layout for IsLoopPostConditionNew: condition value, node ids, loop node id.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out bool value, out int[] nodeIds,
            out int loopNodeId)
        {
            value = frame.GetArgument(0).GetStackValue().GetPrimitiveValue<bool>();
            nodeIds =
                ((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            loopNodeId = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
        }

        /// <summary>
        /// Layout for BeforeLoopWithPostCondition: node ids, loop node id, then the line and column
        /// after the loop condition.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out int[] nodeIds, out int loopNodeId,
            out int lineAfterLoopCondition, out int columnAfterLoopCondition)
        {
            nodeIds = ((SZArrayStackValue)frame.GetArgument(0).GetStackValue()).ToPrimitiveArray<int>();
            loopNodeId = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
            lineAfterLoopCondition = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            columnAfterLoopCondition = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
        }

        /// <summary>
        /// Layout for the GrayOutRestOfLoopReturnIf variants: the value, node ids, loop node id,
        /// four span arrays, then at 7 and 8 the flags for a loop break and for skipping the
        /// following end-of-loop marker.
        /// </summary>
        public void ReadMethodArgsNew(IILInterpreterStackFrame frame, out bool value, out int[] nodeIds,
            out int loopNodeId, out int[] sls, out int[] scs, out int[] els, out int[] ecs, out bool isLoopBreak,
            out bool needToSkipFollowingEndLoop)
        {
            value = frame.GetArgument(0).GetStackValue().GetPrimitiveValue<bool>();
            nodeIds = ((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            loopNodeId = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            sls = ((SZArrayStackValue)frame.GetArgument(3).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            scs = ((SZArrayStackValue)frame.GetArgument(4).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            els = ((SZArrayStackValue)frame.GetArgument(5).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            ecs = ((SZArrayStackValue)frame.GetArgument(6).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            isLoopBreak = frame.GetArgument(7).GetStackValue().GetPrimitiveValue<bool>();
            needToSkipFollowingEndLoop = frame.GetArgument(8).GetStackValue().GetPrimitiveValue<bool>();
        }

        /// <summary>
        /// Layout for the array form of GrayOut: node ids, then one array each for start lines,
        /// start columns, end lines and end columns, all indexed together.
        /// </summary>
        public void ReadMethodArgs(IILInterpreterStackFrame frame, out int[] nodeIds, out int[] sls, out int[] scs,
            out int[] els, out int[] ecs)
        {
            ReadMethodArgs(frame, out nodeIds);
            sls = ((SZArrayStackValue)frame.GetArgument(1).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            scs = ((SZArrayStackValue)frame.GetArgument(2).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            els = ((SZArrayStackValue)frame.GetArgument(3).GetStackValue()).ToPrimitiveArray<int>().NotNull();
            ecs = ((SZArrayStackValue)frame.GetArgument(4).GetStackValue()).ToPrimitiveArray<int>().NotNull();
        }

        /// <summary>
        /// Layout for the Int32 form of GrayOut: node ids, then a single span as four ints.
        /// </summary>
        public void ReadMethodArgs(IILInterpreterStackFrame frame, out int[] nodeIds, out int sl, out int sc,
            out int el, out int ec)
        {
            ReadMethodArgs(frame, out nodeIds);
            sl = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
            sc = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            el = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
            ec = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<int>();
        }

        /// <summary>
        /// The common first step of the node-id-first layouts: argument 0 is read as an int array
        /// of node ids.
        /// </summary>
        private static void ReadMethodArgs(IILInterpreterStackFrame frame, out int[] nodeIds)
        {
            nodeIds = ((SZArrayStackValue)frame.GetArgument(0).GetStackValue())
                .ToPrimitiveArray<int>().NotNull();
        }

        /// <summary>
        /// Used by WrapExpression and StartWrapCall, with node ids at 0 and one int at 1.
        /// </summary>
        private static void ReadMethodArgs(IILInterpreterStackFrame frame, out int[] arg1, out int arg2)
        {
            ReadMethodArgs(frame, out arg1);
            arg2 = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
        }

        /// <summary>
        /// Layout for GrayOutRestOfLoop: node ids, loop node id, four span arrays, then the
        /// loop-break flag and the skip-following-end-loop flag.
        /// </summary>
        public void ReadMethodArgs(IILInterpreterStackFrame frame, out int[] nodeIds, out int loopNodeId, out int[] sl,
            out int[] sc, out int[] el, out int[] ec, out bool isLoopBreak, out bool needToSkipFollowingEndLoop)
        {
            ReadMethodArgs(frame, out nodeIds);
            loopNodeId = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
            sl = ((SZArrayStackValue)frame.GetArgument(2).GetStackValue()).ToPrimitiveArray<int>();
            sc = ((SZArrayStackValue)frame.GetArgument(3).GetStackValue()).ToPrimitiveArray<int>();
            el = ((SZArrayStackValue)frame.GetArgument(4).GetStackValue()).ToPrimitiveArray<int>();
            ec = ((SZArrayStackValue)frame.GetArgument(5).GetStackValue()).ToPrimitiveArray<int>();
            isLoopBreak = frame.GetArgument(6).GetStackValue().GetPrimitiveValue<bool>();
            needToSkipFollowingEndLoop = frame.GetArgument(7).GetStackValue().GetPrimitiveValue<bool>();
        }

        /// <summary>
        /// Layout for GrayOutIfNotNull: node ids, four span ints, and the tested value at argument
        /// 5.
        /// </summary>
        public void ReadMethodArgs(IILInterpreterStackFrame frame, out int[] nodeIds, out int sl, out int sc,
            out int el, out int ec, out IInterpreterStackValue value)
        {
            ReadMethodArgs(frame, out nodeIds);
            sl = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
            sc = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            el = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
            ec = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<int>();
            value = frame.GetArgument(5).GetStackValue();
        }

        /// <summary>
        /// Used by EndWrapCall: node ids at 0, an id at 1, then four span ints at 2 to 5.
        /// </summary>
        private static void ReadMethodArgs(IILInterpreterStackFrame frame, out int[] arg1, out int arg2, out int arg3,
            out int arg4, out int arg5, out int arg6)
        {
            ReadMethodArgs(frame, out arg1);
            arg2 = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
            arg3 = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
            arg4 = frame.GetArgument(3).GetStackValue().GetPrimitiveValue<int>();
            arg5 = frame.GetArgument(4).GetStackValue().GetPrimitiveValue<int>();
            arg6 = frame.GetArgument(5).GetStackValue().GetPrimitiveValue<int>();
        }

        /// <summary>
        /// Reads node ids followed by a line and a column as plain ints.
        /// </summary>
        public void ReadMethodArgs(IILInterpreterStackFrame frame, out int[] nodeIds, out int l, out int c)
        {
            ReadMethodArgs(frame, out nodeIds);
            l = frame.GetArgument(1).GetStackValue().GetPrimitiveValue<int>();
            c = frame.GetArgument(2).GetStackValue().GetPrimitiveValue<int>();
        }

        public override void HookedMethodExecuted(IMetadataMethod method, IMetadataType type, IInterpreterStackValue result)
        {
            myAdditionalDiagnostics.HookedMethodExecuted(method, type, result);
        }

        /// <summary>
        /// Forwarding comes first so that the peeked CallStack already reflects the frame being
        /// left. Only exits by exception are handled here.
        /// </summary>
        public override void LeaveMethod(IInterpreterStackValue result, bool isLeavingWithThrownException)
        {
            myAdditionalDiagnostics.LeaveMethod(result, isLeavingWithThrownException);
            var peekedMethod = myAdditionalDiagnostics.CallStack.TryPeek();
            if (!isLeavingWithThrownException)
            {
                return;
            }

            // If the method now on top is the method under analysis, the exception has propagated
            // out of a callee into it, so it is reported as an exception in that method.
            if (peekedMethod != null && peekedMethod.Equals(myCurrentMethod))
            {
                FireExceptionThrown((ThrownExceptionStackValue)result);
            }
            else if (peekedMethod == null)
            {
                var grayOutSpansForException =
                    myDFAExceptionHandler.GetSpanToGrayOnMethodExitingWithException(
                        (ThrownExceptionStackValue)result,
                        myAdditionalDiagnostics.FirstLevelExecutedInstructions, TrackOnlyFirstIteration());
                if (grayOutSpansForException != null)
                {
                    foreach (var dfaGraySpanInfo in grayOutSpansForException)
                    {
                        // Spans are sent only outside loops or in a first iteration, but every
                        // span is tracked either way.
                        if (myLoopTracker.NoLoopOrFirstIteration())
                        {
                            ResetMySingleInfoObject();
                            mySingleInfoObject.GraySpanInfos.Add(dfaGraySpanInfo);
                            mySignal.Fire(mySingleInfoObject);
                        }

                        myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for every interpreted instruction, including instructions of callees.
        /// </summary>
        public override void LogInstruction(int position, Instruction instruction, IInterpreterStackValue[] stackValueOrigins,
            IMetadataMethod method, int sp)
        {
            if (myAdditionalDiagnostics.NeedToStoreInstructions)
            {
                // The tracker records instructions only while the forwarded diagnostics asks for
                // stored instructions.
                myDFAExecutionTracker.Track(instruction);
            }

            // The post-increment tests the old value. Calls 10, 20, 30 and so on see 9, 19, 29, so
            // queued tasks get a chance to run every ten instructions during a long
            // interpretation.
            if (instructionCounter++ % 10 == 9)
            {
                myQueuedTasks.TryPump(myLifetime);
            }

            myAdditionalDiagnostics.LogInstruction(position, instruction, stackValueOrigins, method, sp);
        }

        public override void LogRuntimeCall(IMetadataMethod method, IMetadataType type)
        {
            myAdditionalDiagnostics.LogRuntimeCall(method, type);
        }

        public override void LogStackState(IInterpreterStackValueOrigin[] values)
        {
            myAdditionalDiagnostics.LogStackState(values);
        }

        public override void LogRestOfInstructionsOnException(Exception exception, Instruction currentInstruction)
        {
            myAdditionalDiagnostics.LogRestOfInstructionsOnException(exception, currentInstruction);
        }

        /// <summary>
        /// The handler decides what to report from the exception, the executed first-level
        /// instructions and the method it was thrown in. A null answer means nothing is reported.
        /// </summary>
        private void FireExceptionThrown(ThrownExceptionStackValue exception)
        {
            var exceptionPredictionAbortedInfo = myDFAExceptionHandler.TryHandle(exception,
                myAdditionalDiagnostics.FirstLevelExecutedInstructions, myMethodsWhereExceptionThrown[exception],
                TrackOnlyFirstIteration());
            if (exceptionPredictionAbortedInfo == null)
            {
                return;
            }

            // Inside a later loop iteration the info is only handed to the loop tracker; otherwise
            // it is sent at once and not tracked.
            if (!myLoopTracker.NoLoopOrFirstIteration())
            {
                myLoopTracker.TrackExceptionInfo(exceptionPredictionAbortedInfo);
            }
            else
            {
                ResetMySingleInfoObject();
                mySingleInfoObject.PredictionAbortedInfos.Add(exceptionPredictionAbortedInfo);
                mySignal.Fire(mySingleInfoObject);
            }
        }

        /// <summary>
        /// The throwing method is always recorded so that a later LeaveMethod can report the
        /// exception.
        /// </summary>
        public override void ExceptionThrown(ThrownExceptionStackValue thrownExceptionStackValue, IMetadataMethod frameMetadataMethod)
        {
            myMethodsWhereExceptionThrown[thrownExceptionStackValue] = frameMetadataMethod;
            // Only a throw in the outermost frame, with a call stack depth of 1, is reported here.
            // Deeper throws are reported by LeaveMethod once they reach the method under analysis.
            if (myAdditionalDiagnostics.CallStack.Count != 1)
            {
                return;
            }

            FireExceptionThrown(thrownExceptionStackValue);
        }


        /// <summary>
        /// The loop tracker hears about every handler jump, but spans are computed only for
        /// handlers in the method under analysis. False is passed to the handler query here; the
        /// filter variant passes true.
        /// </summary>
        public override void StartExceptionHandler(ThrownExceptionStackValue thrownExceptionStackValue,
            IMethodBodyExceptionHandler handler,
            Instruction instructionBeforeJump, Instruction instructionAfterJump, IMetadataMethod method)
        {
            myLoopTracker.OnExceptionHandling(instructionBeforeJump, instructionAfterJump);
            if (!myCurrentMethod.Equals(method))
            {
                return;
            }

            var spansToGray = myDFAExceptionHandler.GetSpanToGrayOnExceptionHandling(thrownExceptionStackValue,
                handler, instructionBeforeJump, myAdditionalDiagnostics.FirstLevelExecutedInstructions, false,
                TrackOnlyFirstIteration());
            // The send decision is taken once before the spans are tracked, so all spans from this
            // handler share it even if tracking changes the tracker state.
            var readOnlyLoopTracker = myLoopTracker.NoLoopOrFirstIteration();
            foreach (var dfaGraySpanInfo in spansToGray)
            {
                myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                if (!readOnlyLoopTracker)
                {
                    continue;
                }

                ResetMySingleInfoObject();
                mySingleInfoObject.GraySpanInfos.Add(dfaGraySpanInfo);
                mySignal.Fire(mySingleInfoObject);
            }
        }

        /// <summary>
        /// Same flow as StartExceptionHandler, except that the handler query gets true for a filter
        /// handler.
        /// </summary>
        public override void StartExceptionFilterHandler(ThrownExceptionStackValue thrownExceptionStackValue,
            IMethodBodyExceptionHandler handler,
            Instruction instructionBeforeJump, Instruction instructionAfterJump, IMetadataMethod method)
        {
            myLoopTracker.OnExceptionHandling(instructionBeforeJump, instructionAfterJump);
            if (!myCurrentMethod.Equals(method))
            {
                return;
            }

            var spansToGray = myDFAExceptionHandler.GetSpanToGrayOnExceptionHandling(thrownExceptionStackValue,
                handler, instructionBeforeJump, myAdditionalDiagnostics.FirstLevelExecutedInstructions, true,
                TrackOnlyFirstIteration());
            var readOnlyLoopTracker = myLoopTracker.NoLoopOrFirstIteration();
            foreach (var dfaGraySpanInfo in spansToGray)
            {
                myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                if (!readOnlyLoopTracker)
                {
                    continue;
                }

                ResetMySingleInfoObject();
                mySingleInfoObject.GraySpanInfos.Add(dfaGraySpanInfo);
                mySignal.Fire(mySingleInfoObject);
            }
        }

        /// <summary>
        /// Forwarding happens for every entered method. Only methods of the generated tracker type
        /// carry DFA instructions, and their arguments are read from the new frame.
        /// </summary>
        public override void EnterMethod(IMetadataMethod method, IMetadataType type, IILInterpreterStackFrame frame)
        {
            myAdditionalDiagnostics.EnterMethod(method, type, frame);
            // Calls on any other type end here after forwarding.
            if (type.FullName != "___GeneratedEvaluationAssembly___Tracker")
            {
                return;
            }

            var memberName = method.Name;
            switch (memberName)
            {
                // Two GrayOut forms exist, told apart by the type of parameter 1. For Int32 one
                // span is read as ints; for an array type several spans are read from parallel
                // arrays. Any other type does nothing.
                case nameof(Tracker.GrayOut):
                {
                    var peekedType = method.Parameters[1].Type;
                    if (peekedType != null && peekedType.FullName == "System.Int32")
                    {
                        // The helper takes the span as sl, el, sc, ec, the order of the
                        // DFAGraySpanInfo constructor, which differs from the read order sl, sc,
                        // el, ec.
                        ReadMethodArgs(frame, out var nodeIds, out int sl, out int sc, out int el, out int ec);
                        bool needToTrackDFAInfo, dontSendInfo;
                        var dfaGraySpanInfo =
                            CreateGrayOutSpanInfo(nodeIds, sl, el, sc, ec, out needToTrackDFAInfo, out dontSendInfo);
                        if (needToTrackDFAInfo)
                        {
                            myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                        }

                        if (dontSendInfo)
                        {
                            break;
                        }

                        AddGrayOutSpanInfo(dfaGraySpanInfo);
                    }
                    else if (method.Parameters[1].Type is IMetadataArrayType)
                    {
                        ReadMethodArgs(frame, out var nodeIds,
                            out int[] sl, out int[] sc, out int[] el, out int[] ec);
                        // One span per index of the parallel arrays, each tagged with the ids of
                        // the loops currently entered and shifted by the method line offset. For
                        // sl = {3, 5} two spans are built.
                        var dfaGraySpanInfos = Enumerable.Range(0, sl.Length)
                            .Select(i => (new DFAGraySpanInfo(sl[i], el[i], sc[i], ec[i],
                                    myLoopTracker.GetLoopsWeStayInIds().ToArray()))
                                .With(x => x.AddLineOffset(myOffsetToMethod))).ToList();
                        // The track and send checks use the same node ids for every span of the
                        // call, so they apply to all spans or to none.
                        if (NeedToTrackDFAInfo(nodeIds))
                        {
                            foreach (var dfaGraySpanInfo in dfaGraySpanInfos)
                            {
                                myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                            }
                        }

                        if (DontSendInfo(nodeIds))
                        {
                            break;
                        }

                        foreach (var dfaGraySpanInfo in dfaGraySpanInfos)
                        {
                            AddGrayOutSpanInfo(dfaGraySpanInfo);
                        }
                    }

                    break;
                }

                // Gray-out is skipped when the value is null, or is a nullable whose underlying
                // value is null. Otherwise it is handled like the Int32 form of GrayOut.
                case nameof(Tracker.GrayOutIfNotNull):
                {
                    ReadMethodArgs(frame, out var nodeIds, out var sl, out var sc, out var el, out var ec,
                        out IInterpreterStackValue value);
                    if (value is NullStackValue ||
                        value.TryGetUnderlyingNullableValue(out var underlyingValue) && underlyingValue is NullStackValue)
                    {
                        break;
                    }

                    bool needToTrackDFAInfo, dontSendInfo;
                    var dfaGraySpanInfo =
                        CreateGrayOutSpanInfo(nodeIds, sl, el, sc, ec, out needToTrackDFAInfo, out dontSendInfo);
                    if (needToTrackDFAInfo)
                    {
                        myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                    }

                    if (dontSendInfo)
                    {
                        break;
                    }

                    AddGrayOutSpanInfo(dfaGraySpanInfo);
                    break;
                }

                // Grays each remaining span of a loop body, tracking and sending them one by one
                // under the same node-id checks.
                case nameof(Tracker.GrayOutRestOfLoop):
                {
                    ReadMethodArgs(frame, out var nodeIds, out var loopNodeId, out var sls, out var scs, out var els,
                        out var ecs, out var isLoopBreak, out var needToSkipFollowingEndLoop);
                    for (var i = 0; i < sls.Length; i++)
                    {
                        var dfaGraySpanInfo = (new DFAGraySpanInfo(sls[i], els[i], scs[i], ecs[i],
                                myLoopTracker.GetLoopsWeStayInIds().ToArray()))
                            .With(x => x.AddLineOffset(myOffsetToMethod));

                        if (NeedToTrackDFAInfo(nodeIds))
                        {
                            myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                        }

                        if (DontSendInfo(nodeIds))
                        {
                            continue;
                        }

                        AddGrayOutSpanInfo(dfaGraySpanInfo);
                    }

                    // A loop break ends the loop in the tracker and drops it from both per-loop
                    // lists. It also records whether the next IsEndOfLoop call must be ignored,
                    // because the loop was already ended here.
                    if (isLoopBreak)
                    {
                        myNeedToSkipFollowingEndLoop = needToSkipFollowingEndLoop;
                        myLoopTracker.TrackEndOfLoop(loopNodeId);
                        myLoopsWithOnlyFirstIterationTrackable.Remove(loopNodeId);
                        myLoopsWithPostConditionToTrackNewIterationOnIsLoopPostConditionNewCall.Remove(loopNodeId);
                    }

                    // Unless suppressed, the loop node moves from crossed to banned, so later
                    // infos carrying that loop node id are no longer sent.
                    if (DontSendInfo(nodeIds))
                    {
                        break;
                    }

                    myBannedNodeIds.Add(loopNodeId);
                    myCrossedNodeIds.Remove(loopNodeId);
                    break;
                }
                // Both variants share one body. Spans are emitted for the True variant when the
                // value is true and for the False variant when it is false; for example,
                // GrayOutIfFalseNew with true breaks out.
                case nameof(Tracker.GrayOutIfTrueNew):
                case nameof(Tracker.GrayOutIfFalseNew):
                {
                    ReadMethodArgsNew(frame, out var value, out var nodeIds, out int[] sl, out int[] sc, out int[] el,
                        out int[] ec);

                    if (memberName != "GrayOutIfTrueNew" || !value)
                    {
                        if (memberName != "GrayOutIfFalseNew" || value)
                        {
                            break;
                        }
                    }

                    // Spans are built for all indexes first, so tracking and sending see the same
                    // list.
                    var dfaGraySpanInfos = Enumerable.Range(0, sl.Length)
                        .Select(i => (new DFAGraySpanInfo(sl[i], el[i], sc[i], ec[i],
                                myLoopTracker.GetLoopsWeStayInIds().ToArray()))
                            .With(x => x.AddLineOffset(myOffsetToMethod))).ToList();
                    if (NeedToTrackDFAInfo(nodeIds))
                    {
                        foreach (var dfaGraySpanInfo in dfaGraySpanInfos)
                        {
                            myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                        }
                    }

                    if (DontSendInfo(nodeIds))
                    {
                        break;
                    }

                    foreach (var dfaGraySpanInfo in dfaGraySpanInfos)
                    {
                        AddGrayOutSpanInfo(dfaGraySpanInfo);
                    }

                    break;
                }

                // The bool at argument 0 is passed into DFAHintInfo as its flag. The hint carries
                // the entered loop ids and the line offset like the spans do.
                case nameof(Tracker.AddHintNew):
                {
                    ReadMethodArgsNew(frame, out var orSubStatement, out var nodeIds, out int sl, out int sc,
                        out int el, out int ec);
                    var dfaHintInfo = new DFAHintInfo(sl, sc, el, ec, orSubStatement,
                            myLoopTracker.GetLoopsWeStayInIds().ToArray())
                        .With(x => x.AddLineOffset(myOffsetToMethod));
                    if (NeedToTrackDFAInfo(nodeIds))
                    {
                        myLoopTracker.TrackHintInfo(dfaHintInfo);
                    }

                    if (DontSendInfo(nodeIds))
                    {
                        break;
                    }

                    AddHintInfo(dfaHintInfo);
                    break;
                }

                // The first walk of a node records it; a second walk of the same node bans it. For
                // example, node 5 walked when a loop body runs a second time becomes banned, and
                // later infos listing 5 are not sent.
                case nameof(Tracker.StartWalkingNodeNew):
                {
                    var gotNodeId = frame.GetArgument(0).GetStackValue().GetPrimitiveValue<int>();
                    if (myCrossedNodeIds.Contains(gotNodeId))
                    {
                        myBannedNodeIds.Add(gotNodeId);
                    }
                    else
                    {
                        myCrossedNodeIds.Add(gotNodeId);
                    }

                    break;
                }

                // Reads the loop condition result together with one span. Single throws unless
                // each span array holds exactly one element.
                case nameof(Tracker.IsLoopConditionNew):
                {
                    ReadMethodArgsNew(frame, out var value, out var nodeIds, out var loopNodeId, out var sl,
                        out var sc,
                        out var el,
                        out var ec);

                    var dfaGraySpanInfo = new DFAGraySpanInfo(sl.Single(), el.Single(), sc.Single(), ec.Single(),
                            myLoopTracker.GetLoopsWeStayInIds().ToArray())
                        .With(x => x.AddLineOffset(myOffsetToMethod));

                    // Iteration info held back by an in-predicate IsBeforeLoopIteration is
                    // released now, unless it falls in a non-first iteration of a parent loop, and
                    // is then removed in both cases.
                    if (myLoopsWaitingToConditionValueToDFAIterationCountInfo.TryGetValue(loopNodeId,
                            out var dfaIterationCountInfo))
                    {
                        if (!DontSendIterationInfo())
                        {
                            AddLoopInfo(null, dfaIterationCountInfo);
                        }

                        myLoopsWaitingToConditionValueToDFAIterationCountInfo.Remove(loopNodeId);
                    }

                    // A false condition ends the loop in the tracker. The span after the loop is
                    // tracked first if tracking is allowed.
                    if (value == false)
                    {
                        if (NeedToTrackDFAInfo(nodeIds))
                        {
                            myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                        }

                        myLoopTracker.TrackEndOfLoop(loopNodeId);
                    }

                    if (DontSendInfo(nodeIds))
                    {
                        break;
                    }

                    // Only the first condition call per loop can send. The loop is recorded even
                    // when the value is true, so if the first evaluation is true, the final false
                    // one sends no gray span.
                    if (myLoopIdConditionCame.TryGetValue(loopNodeId, out _))
                    {
                        break;
                    }

                    if (value == false)
                    {
                        AddGrayOutSpanInfo(dfaGraySpanInfo);
                    }

                    myLoopIdConditionCame.Add(loopNodeId);
                    break;
                }

                // A post-condition loop starts its first iteration here. The current loop gets its
                // line and column after the condition, with the offset added to the line, and the
                // loop is registered so true post-conditions count later iterations.
                case nameof(Tracker.BeforeLoopWithPostCondition):
                {
                    ReadMethodArgsNew(frame, out _, out var loopId, out var l,
                        out var c);
                    myLoopTracker.TrackNewIteration(loopId, out _, out var iteration);

                    // CurrentLoop is asserted non-null, which relies on TrackNewIteration having
                    // just made this loop current.
                    myLoopTracker.CurrentLoop.NotNull("myLoopTracker.CurrentLoop")
                        .SetLineAndColumnAfterCondition(l + myOffsetToMethod, c);
                    myLoopsWithPostConditionToTrackNewIterationOnIsLoopPostConditionNewCall.Add(loopId);

                    if (DontSendIterationInfo())
                    {
                        break;
                    }

                    // The position is offset by AddOffset before AddLoopInfo stores it. For a new
                    // loop this fires its position with the iteration number returned by the
                    // tracker.
                    AddLoopInfo(new DFALoopPositionInfo(loopId, l, c).With(x => x.AddOffset(myOffsetToMethod)),
                        new DFALoopIterationCountInfo(loopId, iteration));
                    break;
                }

                // A true result counts a new iteration, but only for registered loops. A false
                // result ends the loop and unregisters it.
                case nameof(Tracker.IsLoopPostConditionNew):
                {
                    ReadMethodArgsNew(frame, out var value, out var nodeIds, out var loopNodeId);
                    if (myLoopsWithPostConditionToTrackNewIterationOnIsLoopPostConditionNewCall.Contains(loopNodeId))
                    {
                        if (value == true)
                        {
                            myLoopTracker.TrackNewIteration(loopNodeId, out _, out var iteration);
                            if (!DontSendIterationInfo())
                            {
                                AddLoopInfo(null, new DFALoopIterationCountInfo(loopNodeId, iteration));
                            }
                        }
                    }

                    // Once true, nothing more happens; the loop continues.
                    if (value == true)
                    {
                        break;
                    }

                    myLoopTracker.TrackEndOfLoop(loopNodeId);
                    myLoopsWithPostConditionToTrackNewIterationOnIsLoopPostConditionNewCall.Remove(loopNodeId);
                    break;
                }

                // An only-first-iteration loop starts its iteration in the tracker and joins the
                // list that restricts tracking. No loop info is sent.
                case nameof(Tracker.BeforeOnlyFirstIterationTrackableLoop):
                {
                    ReadMethodArgsNew(frame, out var nodeIds, out var loopNodeId);
                    myLoopTracker.TrackNewIteration(loopNodeId, out _, out _);
                    myLoopsWithOnlyFirstIterationTrackable.Add(loopNodeId);
                    break;
                }
                // Marks the start of a loop iteration. Line and column give the position after the
                // loop condition, and the last flag says whether the call sits inside the loop
                // predicate.
                case nameof(Tracker.IsBeforeLoopIteration):
                {
                    ReadMethodArgsNew(frame, out var nodeIds, out var loopNodeId, out var l, out var c,
                        out var isInPredicate);

                    // A loop at iteration 1 flagged to ignore its first before-iteration call
                    // consumes that flag and stops, so the first iteration is not counted twice.
                    var dfaLoopInfo = myLoopTracker.GetLoops().SingleOrDefault(x => x.ID == loopNodeId);
                    if (dfaLoopInfo != null && dfaLoopInfo.IterationCount == 1 &&
                        dfaLoopInfo.myIgnoreFirstBeforeIterationCall)
                    {
                        dfaLoopInfo.myIgnoreFirstBeforeIterationCall = false;
                        break;
                    }

                    // Only a collectible iteration gets a position and updates the current loop's
                    // position after the condition.
                    myLoopTracker.TrackNewIteration(loopNodeId, out var isDFACollectible, out var iteration);

                    DFALoopPositionInfo dfaLoopPositionInfo = null;
                    if (isDFACollectible)
                    {
                        dfaLoopPositionInfo =
                            new DFALoopPositionInfo(loopNodeId, l, c).With(x => x.AddOffset(myOffsetToMethod));
                        myLoopTracker.CurrentLoop.NotNull("myLoopTracker.CurrentLoop")
                            .SetLineAndColumnAfterCondition(l + myOffsetToMethod, c);
                    }

                    var dontSendLoopInfo = DontSendInfo(nodeIds);

                    // A collectible loop whose info must not be sent is blacklisted, so
                    // AddLoopInfo drops all its infos from now on, this call's included.
                    if (isDFACollectible && dontSendLoopInfo)
                    {
                        myLoopIdsDontInfo.Add(loopNodeId);
                    }

                    var dfaLoopIterationCountInfo = new DFALoopIterationCountInfo(loopNodeId, iteration);
                    // Inside the predicate the iteration count waits for IsLoopConditionNew, and
                    // only a new position is sent now, with count 1. Outside it, position and
                    // count are sent together.
                    if (isInPredicate)
                    {
                        myLoopsWaitingToConditionValueToDFAIterationCountInfo[loopNodeId] = dfaLoopIterationCountInfo;
                        if (DontSendIterationInfo())
                        {
                            break;
                        }

                        AddLoopInfo(dfaLoopPositionInfo, null);
                    }
                    else
                    {
                        if (DontSendIterationInfo())
                        {
                            break;
                        }

                        AddLoopInfo(dfaLoopPositionInfo, dfaLoopIterationCountInfo);
                    }

                    break;
                }

                // Ends a loop unless the preceding loop break asked to skip exactly one end
                // marker.
                case nameof(Tracker.IsEndOfLoop):
                {
                    if (myNeedToSkipFollowingEndLoop)
                    {
                        myNeedToSkipFollowingEndLoop = false;
                        break;
                    }

                    var loopNodeId = frame.GetArgument(0).GetStackValue().GetPrimitiveValue<int>();
                    myLoopTracker.TrackEndOfLoop(loopNodeId);
                    myLoopsWithOnlyFirstIterationTrackable.Remove(loopNodeId);
                    break;
                }
                // Both variants share one body. The XOR is false, and spans are emitted, when the
                // value matches the variant: True with true, or False with false. True with false
                // gives true and breaks.
                case nameof(Tracker.GrayOutRestOfLoopReturnIfTrueNew):
                case nameof(Tracker.GrayOutRestOfLoopReturnIfFalseNew):
                {
                    ReadMethodArgsNew(frame, out var value, out var nodeIds, out var loopNodeId, out var sls,
                        out var scs,
                        out var els, out var ecs, out var isLoopBreak, out var needToSkipFollowingEndLoop);
                    if (memberName == nameof(Tracker.GrayOutRestOfLoopReturnIfTrueNew) ^ value)
                    {
                        break;
                    }

                    // The entered loop ids are read once, before a possible break changes them, so
                    // every span of this call carries the same ids.
                    var ids = myLoopTracker.GetLoopsWeStayInIds().ToArray();
                    for (int i = 0; i < sls.Length; i++)
                    {
                        var dfaGraySpanInfo = (new DFAGraySpanInfo(sls[i], els[i], scs[i], ecs[i], ids))
                            .With(x => x.AddLineOffset(myOffsetToMethod));

                        if (NeedToTrackDFAInfo(nodeIds))
                        {
                            myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                        }

                        if (DontSendInfo(nodeIds))
                        {
                            continue;
                        }

                        AddGrayOutSpanInfo(dfaGraySpanInfo);
                    }

                    // As in GrayOutRestOfLoop, a break ends the loop after the spans are handled,
                    // clears it from both lists and arms the skip of the next IsEndOfLoop.
                    if (isLoopBreak)
                    {
                        myLoopTracker.TrackEndOfLoop(loopNodeId);
                        myLoopsWithOnlyFirstIterationTrackable.Remove(loopNodeId);
                        myLoopsWithPostConditionToTrackNewIterationOnIsLoopPostConditionNewCall.Remove(loopNodeId);
                        myNeedToSkipFollowingEndLoop = needToSkipFollowingEndLoop;
                    }

                    if (DontSendInfo(nodeIds))
                    {
                        break;
                    }

                    myBannedNodeIds.Add(loopNodeId);
                    myCrossedNodeIds.Remove(loopNodeId);
                    break;
                }
                // The value argument is read but ignored. The statement is tracked as a follow-up
                // highlight and sent under the usual node-id checks.
                case nameof(Tracker.ShowPredictedStatement):
                {
                    ReadMethodArgsNew(frame, out var nodeIds, out var sl, out var sc, out var el, out var ec,
                        out IInterpreterStackValue _);

                    var dfaPredictedStatementInfo = (new DFAPredictedStatementInfo(sl, el, sc, ec,
                            myLoopTracker.GetLoopsWeStayInIds().ToArray())
                        .With(x => x.AddLineOffset(myOffsetToMethod)));

                    if (NeedToTrackDFAInfo(nodeIds))
                    {
                        myLoopTracker.TrackHighlightFollowUp(dfaPredictedStatementInfo);
                    }

                    if (DontSendInfo(nodeIds))
                    {
                        break;
                    }

                    ShowStatementExecutionPredicted(dfaPredictedStatementInfo);
                    break;
                }

                // Sent only for IfFalse with a false value or for IfTrue with a true value. For
                // example, IfTrue with false satisfies both conjuncts and breaks.
                case nameof(Tracker.ShowPredictedStatementIfFalse):
                case nameof(Tracker.ShowPredictedStatementIfTrue):
                {
                    ReadMethodArgsNew(frame, out var nodeIds, out var sl, out var sc, out var el, out var ec,
                        out IInterpreterStackValue val);
                    // GetPrimitiveValue<bool> expects the value at argument 5 to be a boolean
                    // primitive.
                    var value = val.GetPrimitiveValue<bool>();

                    if ((value || memberName != nameof(Tracker.ShowPredictedStatementIfFalse)) &&
                        (!value || memberName != nameof(Tracker.ShowPredictedStatementIfTrue)))
                    {
                        break;
                    }

                    var dfaPredictedStatementInfo = new DFAPredictedStatementInfo(sl, el, sc, ec,
                            myLoopTracker.GetLoopsWeStayInIds().ToArray())
                        .With(x => x.AddLineOffset(myOffsetToMethod));

                    if (NeedToTrackDFAInfo(nodeIds))
                    {
                        myLoopTracker.TrackHighlightFollowUp(dfaPredictedStatementInfo);
                    }

                    if (DontSendInfo(nodeIds))
                    {
                        break;
                    }

                    ShowStatementExecutionPredicted(dfaPredictedStatementInfo);
                    break;
                }

                // The int at argument 1 keys the pending wrap: WrapExpression clears it,
                // StartWrapCall sets it, and EndWrapCall consumes it.
                case nameof(Tracker.WrapExpression):
                    ReadMethodArgs(frame, out var nodeIds1, out var loopNodeId1);
                    myCoalesceAssignmentStarted.Remove(loopNodeId1);
                    break;

                case nameof(Tracker.StartWrapCall):
                    ReadMethodArgs(frame, out var nodeId2, out var loopNodeId2);
                    myCoalesceAssignmentStarted.Add(loopNodeId2);
                    break;

                case nameof(Tracker.EndWrapCall):
                {
                    ReadMethodArgs(frame, out var nodeIds, out var loopNodeId, out int sl, out int sc, out int el,
                        out int ec);
                    // Remove returns true only when StartWrapCall set this id and no
                    // WrapExpression cleared it since. Only then is the span grayed, tracked and
                    // sent under the usual checks.
                    if (myCoalesceAssignmentStarted.Remove(loopNodeId))
                    {
                        bool needToTrackDFAInfo, dontSendInfo;
                        var dfaGraySpanInfo =
                            CreateGrayOutSpanInfo(nodeIds, sl, el, sc, ec, out needToTrackDFAInfo, out dontSendInfo);
                        if (needToTrackDFAInfo)
                        {
                            myLoopTracker.TrackGraySpanInfo(dfaGraySpanInfo);
                        }

                        if (!dontSendInfo)
                        {
                            AddGrayOutSpanInfo(dfaGraySpanInfo);
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Parameter order is sl, el, sc, ec to match the DFAGraySpanInfo constructor. Callers
        /// reading spans in sl, sc, el, ec order must reorder when passing them. Both flags are
        /// computed from the same node ids.
        /// </summary>
        private DFAGraySpanInfo CreateGrayOutSpanInfo(int[] nodeIds, int sl, int el, int sc, int ec,
            out bool needToTrackDFAInfo, out bool dontSendInfo)
        {
            needToTrackDFAInfo = NeedToTrackDFAInfo(nodeIds);
            dontSendInfo = DontSendInfo(nodeIds);
            return (new DFAGraySpanInfo(sl, el, sc, ec, myLoopTracker.GetLoopsWeStayInIds().ToArray()))
                .With(x => x.AddLineOffset(myOffsetToMethod));
        }

        /// <summary>
        /// True when any id is banned; an empty id array is never banned.
        /// </summary>
        private bool IsBanned(int[] nodeIds)
        {
            return nodeIds.Any(nodeId => myBannedNodeIds.Contains(nodeId));
        }

        /// <summary>
        /// Infos are withheld when a node is banned or when execution is inside a loop beyond its
        /// first iteration.
        /// </summary>
        private bool DontSendInfo(int[] nodeIds)
        {
            if (IsBanned(nodeIds))
            {
                return true;
            }

            return !myLoopTracker.NoLoopOrFirstIteration();
        }

        /// <summary>
        /// True when the current loop is nested in a parent iteration that is not the parent loop's
        /// first. An inner loop during outer iteration 2 has index 1 and is suppressed. An index of
        /// -1 also counts as not first.
        /// </summary>
        private bool DontSendIterationInfo()
        {
            var loopIterationInfo = myLoopTracker.CurrentLoop?.ParentLoopIterationInfo;
            return loopIterationInfo != null && loopIterationInfo.MyLoop.myIterations.IndexOf(loopIterationInfo) != 0;
        }

        /// <summary>
        /// Tracking is refused only when the current loop is only-first-iteration trackable and a
        /// node is banned. Outside loops, or with no banned node, infos are always tracked.
        /// </summary>
        private bool NeedToTrackDFAInfo(int[] nodeIds)
        {
            var dfaLoopInfo = myLoopTracker.CurrentLoop;
            return !(dfaLoopInfo != null && myLoopsWithOnlyFirstIterationTrackable.Contains(dfaLoopInfo.ID) &&
                     IsBanned(nodeIds));
        }

        /// <summary>
        /// Passed to the exception handler queries. It is true only while the current loop is in
        /// the only-first-iteration list.
        /// </summary>
        private bool TrackOnlyFirstIteration()
        {
            var dfaLoopInfo = myLoopTracker.CurrentLoop;
            return dfaLoopInfo != null && myLoopsWithOnlyFirstIterationTrackable.Contains(dfaLoopInfo.ID);
        }
    }
}
