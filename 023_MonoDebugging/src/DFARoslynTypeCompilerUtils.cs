/*
 * Supplies the names, generated C# source and Roslyn parse and binder settings used to compile
 * instrumented code for data-flow analysis. The Tracker constant is C# source for a static class
 * whose methods take node ids and source spans but only return their value argument, true, 1 or
 * nothing, so calls to them can wrap expressions and statements without changing their results.
 * The name constants are interpolated into that source, so emitting code and the generated class
 * share one spelling. A separate parsed IsExternalInit declaration and a fixed set of binder flags
 * complete the compilation setup.
 */
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace 
    Mono.Debugging.Evaluation.NewGen.Compilation.DFA
{
    public static class DFARoslynTypeCompilerUtils{
        /// <summary>
        /// Assembly name for the generated compilation; the underscores make a clash with a user
        /// assembly name unlikely.
        /// </summary>
        public const string DFAAssemblyName = "___GeneratedEvaluationAssembly___RoslynDFACompiler";
        public const string TrackerClassName = "___GeneratedEvaluationAssembly___Tracker";
        /// <summary>
        /// Because these names are interpolated into the Tracker text below, renaming a constant
        /// also renames the generated method, and any call emitted by name stays consistent.
        /// </summary>
        public const string Tracker_GrayOut = "GrayOut";
        public const string Tracker_GrayOutRestOfLoop = "GrayOutRestOfLoop";
        public const string Tracker_ThrowSwitchExpressionException = "ThrowSwitchExpressionException";
        public const string Tracker_GrayOutIfNotNull = "GrayOutIfNotNull";
        public const string Tracker_GrayOutIfFalseNew = "GrayOutIfFalseNew";
        public const string Tracker_GrayOutIfTrueNew = "GrayOutIfTrueNew";
        public const string Tracker_AddHintNew = "AddHintNew";
        public const string Tracker_StartWalkingNodeNew = "StartWalkingNodeNew";
        public const string Tracker_IsLoopConditionNew = "IsLoopConditionNew";
        public const string Tracker_IsLoopPostConditionNew = "IsLoopPostConditionNew";
        public const string Tracker_IsEndOfLoop = "IsEndOfLoop";
        public const string Tracker_BeforeLoopWithPostCondition = "BeforeLoopWithPostCondition";
        public const string Tracker_BeforeOnlyFirstIterationTrackableLoop = "BeforeOnlyFirstIterationTrackableLoop";
        public const string Tracker_IsBeforeLoopIteration = "IsBeforeLoopIteration";
        public const string Tracker_GrayOutRestOfLoopReturnIfTrueNew = "GrayOutRestOfLoopReturnIfTrueNew";
        public const string Tracker_GrayOutRestOfLoopReturnIfFalseNew = "GrayOutRestOfLoopReturnIfFalseNew";
        public const string Tracker_ShowPredictedStatement = "ShowPredictedStatement";
        public const string Tracker_ShowPredictedStatementIfTrue = "ShowPredictedStatementIfTrue";
        public const string Tracker_ShowPredictedStatementIfFalse = "ShowPredictedStatementIfFalse";
        public const string Instance = "Instance";
        public const string Tracker_SwitchExpressionException = "SwitchExpressionException";
        /// <summary>
        /// The plus sign is the metadata and reflection separator for a nested type, which matches
        /// the exception class declared inside the tracker class.
        /// </summary>
        public const string Tracker_SwitchExpressionExceptionFullName = TrackerClassName+"+"+Tracker_SwitchExpressionException;
        
        #region null propagation related
        /// <summary>
        /// Used to bracket a wrapped expression with start and end calls, each tagged with the
        /// wrapped node id.
        /// </summary>
        public const string Tracker_StartEndWrap = "StartEndWrap";
        public const string Tracker_StartWrapCall = "StartWrapCall"; 
        public const string Tracker_WrapExpression = "WrapExpression";
        public const string Tracker_EndWrapCall = "EndWrapCall";
        #endregion 
        
        
        /// <summary>
        /// Verbatim interpolated string, so doubled braces become single literal braces in the
        /// generated source. GrayOut has three overloads that differ by scalar versus array span
        /// arguments and by return type. ThrowSwitchExpressionException is declared to return
        /// Exception but always throws the nested exception. StartWrapCall and EndWrapCall always
        /// return 1, and StartWalkingNodeNew without a value always returns true, so these calls
        /// can sit inside conditions or arithmetic without affecting the result.
        /// </summary>
        public const string Tracker=
$@"public static class {TrackerClassName} {{
    public class {Tracker_SwitchExpressionException} : System.Exception {{}}

    public static void {Tracker_GrayOut}(int[] nodeIds, int sl, int sc, int el, int ec){{}}
    public static void {Tracker_GrayOutRestOfLoop}(int[] nodeIds, int loopId, int[] sl, int[] sc, int[] el, int[] ec, bool isBreakInLoop, bool needToSkipFollowingEndLoop){{}}
    public static T {Tracker_GrayOut}<T>(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec, T value) => value;
		public static System.Exception {Tracker_ThrowSwitchExpressionException}(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec, object o) => throw new {Tracker_SwitchExpressionException}(); 
		public static bool {Tracker_GrayOut}(int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => true;
    public static T {Tracker_GrayOutIfNotNull}<T>(int[] nodeIds, int sl, int sc, int el, int ec, T value) => value;
    public static T {Tracker_GrayOutIfFalseNew}<T>(T value, int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => value;
    public static T {Tracker_GrayOutIfTrueNew}<T>(T value, int[] nodeIds, int[] sl, int[] sc, int[] el, int[] ec) => value;
    public static T {Tracker_AddHintNew}<T>(T value, int[] nodeIds, int sl, int sc, int el, int ec) => value;
    public static T {Tracker_StartWalkingNodeNew}<T>(int nodeId, T value) => value;
    public static bool {Tracker_StartWalkingNodeNew}(int nodeId) => true;
    public static bool {Tracker_IsLoopConditionNew}(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs) => value; // we pass one value, not array
    public static bool {Tracker_IsLoopPostConditionNew}(bool value, int[] nodeIds, int loopNodeId) => value;
    public static void {Tracker_IsEndOfLoop}(int loopNodeId) {{}}
    public static void {Tracker_BeforeLoopWithPostCondition}(int[] nodeIds, int loopNodeId, int placeAfterConditionLine, int placeAfterConditionColumn){{}}
    public static void {Tracker_BeforeOnlyFirstIterationTrackableLoop}(int[] nodeIds, int loopNodeId){{}}
    public static bool {Tracker_IsBeforeLoopIteration}(int[] nodeIds, int loopNodeId, int placeAfterConditionLine, int placeAfterConditionColumn, bool isBeforeLoopPredCondition) => true;
    public static bool {Tracker_GrayOutRestOfLoopReturnIfTrueNew}(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs, bool isBreakInLoop, bool needToSkipFollowingEndLoop) => value;
    public static bool {Tracker_GrayOutRestOfLoopReturnIfFalseNew}(bool value, int[] nodeIds, int loopNodeId, int[] sls, int[] scs, int[] els, int[] ecs, bool isBreakInLoop, bool needToSkipFollowingEndLoop) => value;
    public static T {Tracker_ShowPredictedStatement}<T>(int[] nodeIds, int sl, int sc, int el, int ec, T value) => value;
    public static bool {Tracker_ShowPredictedStatementIfTrue}(int[] nodeIds, int sl, int sc, int el, int ec, bool value) => value;
    public static bool {Tracker_ShowPredictedStatementIfFalse}(int[] nodeIds, int sl, int sc, int el, int ec, bool value) => value;
    public static T {Tracker_StartEndWrap}<T>(int[] nodeIds, int startWrap, T value, int endWrap) => value;
    public static int {Tracker_StartWrapCall}(int[] nodeIds, int wrappedExpressionNodeId) => 1;
    public static T {Tracker_WrapExpression}<T>(int[] nodeIds, int wrappedExpressionNodeId, T value) => value;
    public static int {Tracker_EndWrapCall}(int[] nodeIds, int wrappedExpressionNodeId, int sl, int sc, int el, int ec) => 1;
}}
";

        #region ISEXTERNALINIT BUILTIN
        /// <summary>
        /// Declares System.Runtime.CompilerServices.IsExternalInit, the marker type the C# compiler
        /// needs for init accessors and records.
        /// </summary>
        private const string ExternalInitClass = "\r\nnamespace System.Runtime.CompilerServices\r\n{\r\n   public static class IsExternalInit { }\r\n}";

        /// <summary>
        /// Parses the declaration with null parse options, an empty path, a null encoding and no
        /// cancellation, so the result can be added as an extra tree to the compilation.
        /// </summary>
        public static SyntaxTree GetExternalInitClassSyntaxTree()
        {
            return SyntaxFactory.ParseSyntaxTree(ExternalInitClass, (ParseOptions)null, "", (Encoding)null,
                default(System.Threading.CancellationToken));
        }
        #endregion

        
        /// <summary>
        /// Expression-bodied, so each read recomputes the same combination. It relaxes obsolete
        /// checks, treats code as both unsafe and unchecked, allows await in unsafe context and
        /// ignores duplicated core library types.
        /// </summary>
        internal static BinderFlags DfaBinderFlags =>
            BinderFlags.SuppressObsoleteChecks | BinderFlags.UnsafeRegion | BinderFlags.UncheckedRegion |
            BinderFlags.AllowAwaitInUnsafeContext | BinderFlags.IgnoreCorLibraryDuplicatedTypes;
    }
}
