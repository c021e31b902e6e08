/*
 * Enumerates how a data-flow analysis run ended: a timeout, an internal exception sorted by stage,
 * an exception emitted to IL that is predicted to defeat a positive result, or success.
 */
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.DFA
{
    public enum DFACompletionStatus
    {
        Timeout,
        InternalException_CodeInstrumentation,
        InternalException_CodeRecompilation,
        InternalException_TypeArgumentsReplacement,
        InternalException_Interpretation,
        InternalException_NotSpecified,
        /// <summary>
        /// The three ExceptionEmittedToIL members split that outcome by cause: a native local or
        /// parameter, a toolchain feature, or a const variable.
        /// </summary>
        ExceptionEmittedToIL_PredictedFailsOfPositiveResult_NativeLocalOrParam,
        ExceptionEmittedToIL_PredictedFailsOfPositiveResult_ToolchainFeature,
        ExceptionEmittedToIL_PredictedFailsOfPositiveResult_ConstVar,
        Success
    }
}
