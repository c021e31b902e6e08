/*
 * Handles an exception thrown during interpreted analysis. TryHandle yields abort info for the
 * prediction. The two span methods compute gray spans, one for exception-handler processing and
 * one for a method that exits with the exception.
 */
using System.Collections.Generic;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.DFA
{
    public interface IDFAThrownExceptionHandler
    {
        /// <summary>
        /// exitIfNotFirstIteration defaults to false in all three methods.
        /// </summary>
        ExceptionPredictionAbortedInfo TryHandle(ThrownExceptionStackValue thrownExceptionStackValue,
            IReadOnlyList<Instruction> executedInstructionsPath, IMetadataMethod metadataMethod, bool exitIfNotFirstIteration = false);

        /// <summary>
        /// Returns a list, while the method below returns a read-only collection.
        /// </summary>
        IReadOnlyList<DFAGraySpanInfo> GetSpanToGrayOnExceptionHandling(ThrownExceptionStackValue thrownExceptionStackValue, IMethodBodyExceptionHandler handler, Instruction instructions,
            IReadOnlyList<Instruction> instructionPath, bool isFilterProcessing, bool exitIfNotFirstIteration = false);

        IReadOnlyCollection<DFAGraySpanInfo> GetSpanToGrayOnMethodExitingWithException(ThrownExceptionStackValue thrownExceptionStackValue,
            IReadOnlyList<Instruction> instructionPath, bool exitIfNotFirstIteration = false);
    }
}
