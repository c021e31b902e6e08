/*
 * The hook bodies declared here do nothing except hand back what they are given, so the rewritten
 * code behaves like the original when these bodies run. The void hooks are empty, and the value
 * hooks return their value argument. The exceptions are StartWrapCall and EndWrapCall, which
 * return 1, and IsBeforeLoopIteration, which returns true.
 */
namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors
{
  /// <summary>
  /// The tracker class the execution-prediction compiler puts into each assembly it builds (its source is
  /// DFARoslynTypeCompilerUtils.Tracker): the rewritten code calls these hooks, and the interpreter knows each call
  /// by the hook's name. Every hook hands its value back, so the code keeps its results and flow.
  /// </summary>
  public static class Tracker
  {
    public static void GrayOut(int[] nodeIds, int sl, int sc, int el, int ec) { }
    public static void GrayOutRestOfLoop(int[] nodeIds, int loopId, int[] sl, int[] sc, int[] el, int[] ec, bool isBreakInLoop, bool needToSkipFollowingEndLoop) { }
    public static T GrayOutIfNotNull<T>(int[] nodeIds, int sl, int sc, int el, int ec, T value) => value;
    public static T GrayOutIfFalseNew<T>(T value, int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => value;
    public static T GrayOutIfTrueNew<T>(T value, int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => value;
    public static T AddHintNew<T>(T value, int[] nodeIds, int sl, int sc, int el, int ec) => value;
    /// <summary>
    /// WithTrackerReWriter in this document emits calls to the hook named by
    /// Tracker_StartWalkingNodeNew, passing the node id it gave the statement that follows.
    /// </summary>
    public static T StartWalkingNodeNew<T>(int nodeId, T value) => value;
    /// <summary>
    /// The loop-condition hooks return the condition unchanged, so the loop runs the same number of
    /// iterations as it would without them.
    /// </summary>
    public static bool IsLoopConditionNew(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs) => value;
    public static bool IsLoopPostConditionNew(bool value, int[] nodeIds, int loopNodeId) => value;
    public static void IsEndOfLoop(int loopNodeId) { }
    public static void BeforeLoopWithPostCondition(int[] nodeIds, int loopNodeId, int placeAfterConditionLine, int placeAfterConditionColumn) { }
    public static void BeforeOnlyFirstIterationTrackableLoop(int[] nodeIds, int loopNodeId) { }
    /// <summary>
    /// Always true whatever its arguments, so code guarded by it proceeds as if unguarded.
    /// </summary>
    public static bool IsBeforeLoopIteration(int[] nodeIds, int loopNodeId, int placeAfterConditionLine, int placeAfterConditionColumn, bool isBeforeLoopPredCondition) => true;
    /// <summary>
    /// Returns value unchanged, so a condition wrapped by either variant keeps its branch.
    /// </summary>
    public static bool GrayOutRestOfLoopReturnIfTrueNew(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs, bool isBreakInLoop, bool needToSkipFollowingEndLoop) => value;
    public static bool GrayOutRestOfLoopReturnIfFalseNew(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs, bool isBreakInLoop, bool needToSkipFollowingEndLoop) => value;
    public static T ShowPredictedStatement<T>(int[] nodeIds, int sl, int sc, int el, int ec, T value) => value;
    public static bool ShowPredictedStatementIfTrue(int[] nodeIds, int sl, int sc, int el, int ec, bool value) => value;
    public static bool ShowPredictedStatementIfFalse(int[] nodeIds, int sl, int sc, int el, int ec, bool value) => value;
    /// <summary>
    /// Returns the constant 1 regardless of its arguments, as EndWrapCall does.
    /// </summary>
    public static int StartWrapCall(int[] nodeIds, int wrappedExpressionNodeId) => 1;
    public static T WrapExpression<T>(int[] nodeIds, int wrappedExpressionNodeId, T value) => value;
    public static int EndWrapCall(int[] nodeIds, int wrappedExpressionNodeId, int sl, int sc, int el, int ec) => 1;
  }
}
